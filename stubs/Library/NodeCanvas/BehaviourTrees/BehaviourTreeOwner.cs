// Stand-in for NodeCanvas's BehaviourTreeOwner (not the real library): the component that owns a behaviour tree asset and ticks
// it every frame on the Blackboard of its own GameObject.
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
    public class BehaviourTreeOwner : GraphOwner
    {
        public BehaviourTree graph;

        private void Update()
        {
            if (graph != null)
            {
                graph.Tick(this, GetComponent<Blackboard>());
            }
        }
    }
}
