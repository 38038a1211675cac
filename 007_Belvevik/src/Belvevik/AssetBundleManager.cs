using System;
using UnityEngine;

namespace Belvevik
{
    namespace AssetBundleManager
    {
        /// <summary>
        /// Order shows progress: PreLoadComplete comes before InitComplete.
        /// </summary>
        public enum AssetBundleManagerState
        {
            None,
            PreLoadComplete,
            InitComplete
        }

        /// <summary>
        /// Each option is its own bit, so several can be combined with bitwise OR; None is the
        /// empty set.
        /// </summary>
        [Flags]
        public enum AssetBundleManagerOptions
        {
            None                    = 0,
            IsEditor                = 1 << 0, // True if running or trying to run in the editor
            StartImmediate          = 1 << 1, // Used to indicate if the download should happen immediately 
            LoadLocal               = 1 << 2,
            DownloadHighQuality     = 1 << 3,
        }
    }
}
