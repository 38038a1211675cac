/*
 * Downloads an asset bundle over BestHTTP. The request starts in the constructor, and the
 * completion callback builds the bundle from the response bytes and marks the download finished.
 */
using System.Collections;

using UnityEngine;

using Object = UnityEngine.Object;

using Belvevik.Kotr.Events;

using BestHTTP;

public class BestDownload : System.IDisposable, IDownload
{
	private HTTPRequest _download;
	private bool _finished;
	private AssetBundle _assetBundle;

	object IDownload.download
	{
		get{ return _download; }
	}

	AssetBundle IDownload.assetBundle
	{
		get
		{
			// Reading the bundle before the completion callback has run throws; after it, the
			// value is null when the request raised an exception or returned no response.
			if (!_finished)
				throw new System.Exception ("BAD ACCESS");

			return _assetBundle;
		}
	}

	float IDownload.progress
	{
		// The fraction of bytes received; for example, 250 of 1000 bytes gives 0.25.
		get{ return (float)_download.Downloaded / _download.DownloadLength; }
	}

	string IDownload.error
	{
		get {
			if (_download.Exception == null)
				return null;

			return _download.Exception.Message;
		}
	}

	public BestDownload(string Uri, int Version = 0, uint CRC = 0)
	{
		_download = new HTTPRequest (new System.Uri (Uri));

		_download.Callback += Callback;

		_download.Send ();
	}

	void Callback (HTTPRequest arg1, HTTPResponse arg2)
	{
		Debug.Log ("COMPLETE");

		if (arg1.Exception == null && arg2 != null) {
			_assetBundle = AssetBundle.CreateFromMemoryImmediate(arg2.Data);
		}

		_download.Callback -= Callback;

		_finished = true;
	}

	IEnumerator WaitForFinish()
	{
		while (!_finished) {
			Debug.Log ("NOTFINISHED");
			yield return new WaitForSeconds (1);
		}
	}

	public void Dispose ()
	{
		_download.Abort();
	}
}
