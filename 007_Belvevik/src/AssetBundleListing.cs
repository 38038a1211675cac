/*
 * Describes a set of asset bundles: load settings plus a contents path per platform, with Get and
 * Release handing this listing and an asset name to AssetBundleLoader.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AssetBundleListing : ScriptableObject
{
	public bool deferred;
	public bool gatherDependencies = true;
	public bool compressed = true;
	public int attemptCount = 5;

	public List<PlatformContentsPair> assets = new List<PlatformContentsPair>();

	public IEnumerator Get(string assetName)
	{
		return AssetBundleLoader.Get(this, assetName);
	}

	public void Release(string assetName)
	{
		AssetBundleLoader.Release(this, assetName);
	}
}

[Serializable]
public class PlatformContentsPair
{
	public string platform;
	public string contentsPath;
}
