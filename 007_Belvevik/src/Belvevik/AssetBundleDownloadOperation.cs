/*
 * Declares a callback that takes an AssetBundleDownload, and a four-value download state enum
 * whose default value is Pending.
 */
using UnityEngine;

namespace Belvevik
{
    namespace AssetBundleManager
    {
        public delegate void AssetBundleDownloadCallback ( AssetBundleDownload bundleDownload );

        public enum AssetBundleDownloadState
        {
            Pending,
            Processing,
            Success,
            Error
        }
    }
}
