/*
 * Interface for waiting until the cache is ready and loading a WWW by URL, version and CRC.
 */
using UnityEngine;
using System.Collections;

namespace Belvevik.Kotr.Utility.CrossPlatform
{
	public interface IWWWFactory
	{
		IEnumerator WaitUntilCacheReady();

		WWW LoadFromCacheOrDownload(string url, int version, uint crc);
	}
}
