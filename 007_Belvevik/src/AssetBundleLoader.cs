using System.Collections;
using System.Collections.Generic;
using Belvevik.AssetBundleManager;
using UnityEngine;

/// <summary>
/// Loads the asset bundle an AssetBundleListing names for this platform (the listing entry for the
/// application suffix, else the one for the default platform), from the AssetBundlePathProvider's
/// path. A loaded bundle is kept per listing with a count of the assets taken from it; Release
/// gives one back, and the last one unloads the bundle.
/// </summary>
public static class AssetBundleLoader
{
	private class LoadedBundle
	{
		public AssetBundle bundle;
		public int users;
	}

	private static readonly Dictionary<AssetBundleListing, LoadedBundle> _loaded = new Dictionary<AssetBundleListing, LoadedBundle>();

	/// <summary>
	/// Coroutine: downloads the bundle if it is not loaded yet (up to the listing's attemptCount
	/// tries), then yields the named asset as its last value (null when the bundle could not be
	/// loaded or has no such asset).
	/// </summary>
	public static IEnumerator Get(AssetBundleListing listing, string assetName)
	{
		LoadedBundle loaded;
		if (!_loaded.TryGetValue(listing, out loaded))
		{
			string url = new AssetBundlePathProvider().GetPath() + "/" + GetContentsPath(listing);
			AssetBundle bundle = null;
			for (int attempt = 0; attempt < listing.attemptCount && bundle == null; attempt++)
			{
				WWW www = new WWW(url);
				yield return www;
				if (string.IsNullOrEmpty(www.error))
				{
					bundle = www.assetBundle;
				}
			}

			if (bundle == null)
			{
				Debug.LogError(string.Format("Assetbundle {0} could not be loaded from {1}", listing.name, url));
				yield return null;
				yield break;
			}

			// Another Get for the same listing may have loaded it while this one was downloading.
			if (_loaded.TryGetValue(listing, out loaded))
			{
				bundle.Unload(false);
			}
			else
			{
				loaded = new LoadedBundle();
				loaded.bundle = bundle;
				_loaded[listing] = loaded;
			}
		}

		loaded.users++;
		yield return loaded.bundle.Load(assetName);
	}

	public static void Release(AssetBundleListing listing, string assetName)
	{
		LoadedBundle loaded;
		if (!_loaded.TryGetValue(listing, out loaded))
		{
			return;
		}

		loaded.users--;
		if (loaded.users <= 0)
		{
			loaded.bundle.Unload(false);
			_loaded.Remove(listing);
		}
	}

	private static string GetContentsPath(AssetBundleListing listing)
	{
		string suffix = ABUtilities.GetApplicationSuffix();
		PlatformContentsPair pair = listing.assets.Find(x => x.platform == suffix);
		if (pair == null)
		{
			pair = listing.assets.Find(x => x.platform == AssetBundleRuntimeSettings.DefaultPlatform);
		}
		return pair != null ? pair.contentsPath : string.Empty;
	}
}
