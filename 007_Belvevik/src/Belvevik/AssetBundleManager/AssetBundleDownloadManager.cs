/*
 * A static queue that runs bundle downloads on the delegator's frame loop. Queueing makes sure the
 * delegator exists and appends to the foreground or background list. Each LateUpdate, OnUpdate
 * walks the foreground list, then the background one. Pending items start while a shared slot
 * count is below MAX_DOWNLOADS, and processing items get progress callbacks. Finished items free
 * their slot, flush their callbacks and are removed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belvevik.AssetBundleManager
{
	public static class AssetBundleDownloadManager
	{
		/// <summary>
		/// Set to 1 in the static constructor, so both queues share a single active download.
		/// </summary>
		public static readonly int MAX_DOWNLOADS;
        /// <summary>
        /// Counts downloads started but not yet flushed, across both queues.
        /// </summary>
        public static int CurrentDownloads;

        public static List<AssetBundleDownload> Downloads;
        
        public static List<AssetBundleDownload> BackgroundDownloads;

		static AssetBundleDownloadManager()
		{
            MAX_DOWNLOADS = 1;
            CurrentDownloads = 0;

            Downloads = new List<AssetBundleDownload>();
            BackgroundDownloads = new List<AssetBundleDownload>();
		}

        public static void Setup()
        {
            AssetBundleDownloadUpdateDelegator.CheckInstance();
        }

        public static void QueueDownload(AssetBundleDownload d)
        {
            Setup();

            Downloads.Add(d);
        }

        public static void QueueBackgroundDownload(AssetBundleDownload d)
        {
            Setup();

            BackgroundDownloads.Add(d);
        }

        internal static void OnUpdate()
        {
            UpdateDownloadQueue(Downloads);
            UpdateDownloadQueue(BackgroundDownloads);
        }

        internal static void UpdateDownloadQueue(List<AssetBundleDownload> downloadQueue)
        {
            if (downloadQueue.Count == 0)
                return;

            foreach(AssetBundleDownload d in downloadQueue)
            {
                switch (d.State)
                {
                    case AssetBundleDownloadState.Pending:
                        {
                            // Download sets Processing before its first yield, so the counter
                            // reaches 1 at once. Other pending items in either queue wait for
                            // later frames.
                            if (CurrentDownloads < MAX_DOWNLOADS)
                            {
                                AssetBundleDownloadUpdateDelegator.StartCo(d.Download());
                                CurrentDownloads++;
                            }
                        }
                        break;
                    case AssetBundleDownloadState.Processing:
                        d.CallProcessingCallbacks();
                        break;
                    case AssetBundleDownloadState.Error:
                        {
                            // Each finished item is decremented once only, because the cleanup
                            // pass below removes it in the same call.
                            CurrentDownloads--;

                            d.FlushFailCallbacks();
                        }
                        break;
                    case AssetBundleDownloadState.Success:
                        {
                            CurrentDownloads--;

                            d.FlushSuccessCallbacks();
                        }
                        break;
                }
            }

            // clean out the done ones
            for(int i = (downloadQueue.Count - 1); i >= 0; i--)
            {
                // Walking backwards keeps the remaining indices valid while removing. Removal
                // happens after the foreach because changing the list inside it would throw.
                if (downloadQueue[i].State == AssetBundleDownloadState.Error || downloadQueue[i].State == AssetBundleDownloadState.Success)
                    downloadQueue.RemoveAt(i);
            }
        }
	}
}
