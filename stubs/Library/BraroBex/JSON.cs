// Stand-in for SimpleJSON's JSON entry point (not the real library): parses text into SimpleJSON nodes.
using SimpleJSON;

namespace BraroBex
{
    /// <summary>
    /// Entry point of the JSON reader whose binary tags live in this namespace; the nodes are
    /// SimpleJSON's.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
