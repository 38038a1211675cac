// Stand-in for the Unity engine's LayerMask (not the real engine): Unity's built-in layers, and the project's own layer names given the free user layers (8-31) in order of first use.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly List<string> s_names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_names)
            {
                int i = s_names.IndexOf(layerName);
                if (i >= 0) return i;
                if (s_names.Count >= 32) return -1;
                s_names.Add(layerName);
                return s_names.Count - 1;
            }
        }
    }
}
