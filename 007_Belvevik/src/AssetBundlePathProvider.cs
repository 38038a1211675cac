/*
 * Picks the base location bundles are read from, according to the running platform.
 */
using System;
using System.IO;

using UnityEngine;

public class AssetBundlePathProvider
{
	public virtual string GetPath()
	{
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			return "file://" + Path.Combine(Directory.GetCurrentDirectory(), "Bundles");
		}
		else if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			return Application.streamingAssetsPath;
		}
		else if(Application.platform == RuntimePlatform.PS3 || Application.platform == RuntimePlatform.XBOX360 || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			return "file://" + Application.streamingAssetsPath;
		}
		else
		{
			throw new Exception("Unsupported runtime platform " + Application.platform);
		}
	}
}
