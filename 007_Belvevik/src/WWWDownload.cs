/*
 * Adapts a Unity WWW bundle download to IDownload, passing each property straight through. Version
 * and CRC go to LoadFromCacheOrDownload, which reuses a cached bundle of that version instead of
 * downloading it again.
 */
using UnityEngine;


using Object = UnityEngine.Object;

public class WWWDownload : System.IDisposable, IDownload
{
	private WWW _download;

	object IDownload.download
	{
		get{ return _download; }
	}

	AssetBundle IDownload.assetBundle
	{
		get{ return _download.assetBundle; }
	}

	float IDownload.progress
	{
		get{ return _download.progress; }
	}
	string IDownload.error
	{
		get { return _download.error; }
	}

	public WWWDownload(string Uri, int Version = 0, uint CRC = 0)
	{
		_download = WWW.LoadFromCacheOrDownload (Uri, Version, CRC);
	}

	public void Dispose ()
	{
		_download.Dispose();
	}
}
