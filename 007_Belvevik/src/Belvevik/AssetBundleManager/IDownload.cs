using UnityEngine;

/// <summary>
/// One asset bundle download, whatever does the transfer: download is what a coroutine yields
/// on until it ends, then assetBundle holds the bundle or error the reason it failed.
/// </summary>
public interface IDownload
{
	object download { get; }

	AssetBundle assetBundle { get; }

	float progress { get; }

	string error { get; }
}
