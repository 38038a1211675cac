// Stand-in for NodeCanvas's BehaviourTreeOwner (not the real library): the component that owns a behaviour tree asset; no tree asset is shipped here.
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
    public class BehaviourTreeOwner : GraphOwner
    {
    }
}
