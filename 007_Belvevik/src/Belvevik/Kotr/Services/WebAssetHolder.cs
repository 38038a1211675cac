using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    /// <summary>
    /// Downloads web assets through WWW on ClientSingleton's coroutines and holds the last copy of
    /// each URL with its version, so that a request for a version already held is answered
    /// without a download. A string asset holds the response text, any other type its bytes.
    /// </summary>
    public class WebAssetHolder
    {
        public delegate void WebAssetCallback(bool success, WebAsset asset);

        public class WebAsset
        {
            public WebAsset(int version, object item)
            {
                Version = version;
                Item = item;
            }

            public int Version { get; private set; }
            public object Item { get; private set; }
        }

        private static WebAssetHolder _instance;

        private readonly Dictionary<string, WebAsset> _assets = new Dictionary<string, WebAsset>();

        public static WebAssetHolder Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WebAssetHolder();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The callback gets false and no asset when the download fails; onProgress, if given,
        /// gets the download progress (0 to 1) each frame until it ends.
        /// </summary>
        public void RequestWebAsset(string url, int version, Type type, WebAssetCallback callback, Action<float> onProgress)
        {
            WebAsset held;
            if (_assets.TryGetValue(url, out held) && held.Version == version)
            {
                callback(true, held);
                return;
            }

            ClientSingleton.Instance.StartCoroutine(Download(url, version, type, callback, onProgress));
        }

        private IEnumerator Download(string url, int version, Type type, WebAssetCallback callback, Action<float> onProgress)
        {
            using (WWW www = new WWW(url))
            {
                while (!www.isDone)
                {
                    if (onProgress != null)
                    {
                        onProgress(www.progress);
                    }
                    yield return null;
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    callback(false, null);
                    yield break;
                }

                WebAsset asset = new WebAsset(version, type == typeof(string) ? (object)www.text : www.bytes);
                _assets[url] = asset;
                callback(true, asset);
            }
        }
    }
}
