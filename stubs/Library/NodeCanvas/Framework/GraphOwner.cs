// Stand-in for NodeCanvas's GraphOwner (not the real library): the component that owns a graph asset; no graph asset is shipped here.
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class GraphOwner : MonoBehaviour
    {
    }
}
