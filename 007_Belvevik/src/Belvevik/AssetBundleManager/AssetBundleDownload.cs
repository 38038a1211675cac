/*
 * Tracks one bundle download through its states and fans the outcome out to registered callbacks.
 * It starts in Pending. Download, run as a coroutine by the download manager, moves it to
 * Processing and then to Success or Error. The manager calls CallProcessingCallbacks each frame
 * while it is processing, then one Flush method at the end. That method runs the outcome
 * callbacks, then the complete callbacks, then clears every list. AssetBundle and Error throw
 * unless the state matches, so each can be read only after its own outcome.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belvevik.AssetBundleManager
{
    public sealed class AssetBundleDownload
    {
        /// <summary>
        /// Null until Download runs, so reading Progress before then throws a
        /// NullReferenceException.
        /// </summary>
        private IDownload _WWWDownload;
        private string _error;
        /// <summary>
        /// Each list holds a given callback at most once, because the On* methods skip null and
        /// duplicates.
        /// </summary>
        private readonly List<AssetBundleDownloadCallback> _progressCallbacks = new List<AssetBundleDownloadCallback>();
        private readonly List<AssetBundleDownloadCallback> _successCallbacks = new List<AssetBundleDownloadCallback>();
        private readonly List<AssetBundleDownloadCallback> _errorCallbacks = new List<AssetBundleDownloadCallback>();
        private readonly List<AssetBundleDownloadCallback> _completeCallbacks = new List<AssetBundleDownloadCallback>();

        /// <summary>
        /// Constructor callbacks go through the same On* registration, so null arguments are simply
        /// ignored.
        /// </summary>
        public AssetBundleDownload(string name, string uri, int version, uint crc = 0, bool disableRetry = false, AssetBundleDownloadCallback onProgress = null, AssetBundleDownloadCallback onSuccess = null, AssetBundleDownloadCallback onError = null, AssetBundleDownloadCallback onComplete = null)
        {
            Name = name;
            Uri = uri;
            Version = version;
            CRC = crc;
            DisableRetry = disableRetry;
            State = AssetBundleDownloadState.Pending;

            OnProgress(onProgress);
            OnSuccess(onSuccess);
            OnError(onError);
            OnComplete(onComplete);
        }

        public string Uri { get; private set; }
        public string Name { get; private set; }
        public int Version { get; private set; }
        public uint CRC { get; private set; }

        /// <summary>
        /// The manager reads this every frame to decide whether to start, report or flush the
        /// download.
        /// </summary>
        public AssetBundleDownloadState State { get; set; }
        public bool DisableRetry { get; set; }

        public AssetBundle AssetBundle
        {
            get
            {
                if (State != AssetBundleDownloadState.Success)
                    throw new InvalidOperationException("Cannot access if download not in success state");

                return _WWWDownload.assetBundle;
            }
        }

        public string Error
        {
            get
            {
                if (State != AssetBundleDownloadState.Error)
                    throw new InvalidOperationException("Cannot access if download not in error state");

                return _error;
            }
        }

        public float Progress
        {
            get { return _WWWDownload.progress; }
        }

        public IEnumerator Download()
        {
            // A new WWWDownload is created on each call and replaces any earlier one.
            _WWWDownload = new WWWDownload(Uri, Version, CRC);
            State = AssetBundleDownloadState.Processing;

            yield return _WWWDownload.download;

            // A missing bundle counts as failure even without an error message, in which case
            // Error returns null or empty.
            if (!string.IsNullOrEmpty(_WWWDownload.error) || _WWWDownload.assetBundle == null)
            {
                State = AssetBundleDownloadState.Error;
                _error = _WWWDownload.error;
            }
            else
            {
                State = AssetBundleDownloadState.Success;
            }
        }

        public void OnProgress(AssetBundleDownloadCallback callback)
        {
            if (callback == null)
                return;

            if (!_progressCallbacks.Contains(callback))
                _progressCallbacks.Add(callback);
        }

        public void OnError(AssetBundleDownloadCallback callback)
        {
            if (callback == null)
                return;

            if (!_errorCallbacks.Contains(callback))
                _errorCallbacks.Add(callback);
        }

        public void OnSuccess(AssetBundleDownloadCallback callback)
        {
            if (callback == null)
                return;

            if (!_successCallbacks.Contains(callback))
                _successCallbacks.Add(callback);
        }

        public void OnComplete(AssetBundleDownloadCallback callback)
        {
            if (callback == null)
                return;

            if (!_completeCallbacks.Contains(callback))
                _completeCallbacks.Add(callback);
        }

        /// <summary>
        /// Runs every frame while Processing, and the callbacks stay registered between frames.
        /// </summary>
        public void CallProcessingCallbacks()
        {
            this._progressCallbacks.ForEach(i => i(this));
        }

        public void FlushFailCallbacks()
        {
            this._errorCallbacks.ForEach(i => i(this));
            FlushCompleteCallbacks();
        }

        public void FlushSuccessCallbacks()
        {
            this._successCallbacks.ForEach(i => i(this));
            FlushCompleteCallbacks();
        }

        /// <summary>
        /// Complete callbacks always run after the outcome-specific ones. Clearing all four lists
        /// afterwards means a second flush runs nothing, and progress listeners are dropped too.
        /// </summary>
        private void FlushCompleteCallbacks()
        {
            this._completeCallbacks.ForEach(i => i(this));
            this._progressCallbacks.Clear();
            this._errorCallbacks.Clear();
            this._successCallbacks.Clear();
            this._completeCallbacks.Clear();
        }
    }
}
