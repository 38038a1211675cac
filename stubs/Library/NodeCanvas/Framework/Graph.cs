// Stand-in for NodeCanvas's Graph (not the real library): the type that subgraph nodes hold; graphs themselves are editor assets not shipped here.
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class Graph : ScriptableObject
    {
    }
}
