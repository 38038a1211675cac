using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component to hold color data for craft materials
/// </summary>
public class CraftMaterialColorSettings : MonoBehaviour
{
    // List of craft component color settings
    public List<MaterialSetting> CraftStoneSettings;
    // List of craft material color settings
    public List<MaterialSetting> MaterialSettings;

    /// <summary>
    /// Craft Material color settings object
    /// </summary>
    [System.Serializable]
    public class MaterialSetting
    {
        // Color to use for the craft material background when selected or active in the UI
        public Color bgColor;
        // Color to use for the craft material glow when selected or active in the UI
        public Color glowColor;
    }
}
