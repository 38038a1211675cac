/*
 * Holds one platform's bundle contents as a ScriptableObject: a list of named entries, each
 * pointing at an asset, read back as parallel lists of assets or names.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class AssetBundleContents : ScriptableObject
{
	public string platform = string.Empty;
    public AssetBundleListing listing;

    public List<BundleContentsEntry> assets = new List<BundleContentsEntry>();

	/// <summary>
	/// Null assets are logged but kept, so the returned list has one slot per entry and lines up
	/// with GetNames.
	/// </summary>
	public List<UnityEngine.Object> GetAssets()
	{
		foreach (var x in this.assets)
		{
			if (x.asset == null)
			{
				Debug.LogError(string.Format("Assetbundle listing error: platform {0}, entry {1} has no asset", this.platform, x.name));
			}
		}

		return this.assets.ConvertAll(x => x.asset);
	}

	public List<string> GetNames()
	{
		return this.assets.ConvertAll(x => x.name);
	}
}

[Serializable]
public class BundleContentsEntry
{
    public string name;
    public UnityEngine.Object asset;
    public bool isInherited;
}
