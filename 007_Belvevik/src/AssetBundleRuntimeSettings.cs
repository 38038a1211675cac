/*
 * Exposes bundle settings stored on the ScriptableSingleton instance through static accessors.
 * DefaultPlatform can be changed at runtime, while FastPath is read-only.
 */
using UnityEngine;

public class AssetBundleRuntimeSettings : ScriptableSingleton<AssetBundleRuntimeSettings>
{
    [SerializeField] protected bool fastPath;
    [SerializeField] protected string defaultPlatform = "Default";

    public static string DefaultPlatform
    {
        get { return Instance.defaultPlatform; }
        set { Instance.defaultPlatform = value; }
    }

    public static bool FastPath
    {
        get { return Instance.fastPath; }
    }
}
