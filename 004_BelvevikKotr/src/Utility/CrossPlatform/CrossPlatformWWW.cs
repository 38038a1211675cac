using System.Collections;
using Belvevik.Kotr.Utility.CrossPlatform;
using UnityEngine;

namespace Belvevik.Shared.Utility.CrossPlatform
{
	/// <summary>
	/// Loads through Unity's own download cache.
	/// </summary>
	public class CrossPlatformWWW : IWWWFactory
	{
		/// <summary>
		/// Yields one frame at a time; run it as a coroutine before calling
		/// LoadFromCacheOrDownload.
		/// </summary>
		public IEnumerator WaitUntilCacheReady()
		{
			while (!Caching.ready)
			{
				yield return null;
			}
		}

		public WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return WWW.LoadFromCacheOrDownload(url, version, crc);
		}
	}
}
