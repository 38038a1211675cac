using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Lumberjack;
using Object = UnityEngine.Object;

using Random = UnityEngine.Random;

namespace Belvevik.AssetBundleManager
{
    public class AssetBundleManager
    {
        private string _urlBase;
        private BundlesDescriptor _manifest;
        private AssetProgressQueue _immediateQueue;
        private AssetProgressQueue _deferredQueue;

        private AssetBundleManagerOptions _options;

        private bool _trackCallbacks;

        private AssetBundleManagerState _state;
        private Dictionary<string, AssetBundle> _dynamicAssets = new Dictionary<string, AssetBundle>();
        private Dictionary<string, CallbackContainer> _assetCallbacks = new Dictionary<string, CallbackContainer>();
        public Action<string> OnImmediateError;

        public List<string> FailedBundles;

        public AssetBundleManager(string urlBase, string jsonManifest, AssetBundleManagerOptions options = AssetBundleManagerOptions.None, bool trackCallbacks = false)
        {
            if(jsonManifest.Length == 0)
            {
                Logger.LogUi(LogLevel.ERROR, "AssetBundleManager-Ctr Exception: jsonManifest is empty");
            }

            _options = options;
            _immediateQueue = new AssetProgressQueue(ref _dynamicAssets, HasFlag(AssetBundleManagerOptions.IsEditor));
            _deferredQueue = new AssetProgressQueue(ref _dynamicAssets, HasFlag(AssetBundleManagerOptions.IsEditor));
            FailedBundles = new List<string>();

            if (HasFlag(AssetBundleManagerOptions.IsEditor))
            {
                _state = AssetBundleManagerState.InitComplete;
                return;
            }

            _urlBase = urlBase;
            _manifest = BundlesDescriptor.FromJson(new JsonNode(jsonManifest));
            _trackCallbacks = trackCallbacks;

            if (HasFlag(AssetBundleManagerOptions.LoadLocal))
            {
                AssetBundleDownloadUpdateDelegator.StartCo(AttemptLoadLocalAssets());
            }
            else
            {
                _state = AssetBundleManagerState.PreLoadComplete;
            }

            if (HasFlag(AssetBundleManagerOptions.StartImmediate))
            {
                StartDownload();
            }
        }

        // Public
        public float ImmediateProgress { get { return _immediateQueue.Progress; } }
        public bool ImmediateComplete { get { return _state == AssetBundleManagerState.InitComplete && _immediateQueue.Complete; } }
        public float DeferredProgress { get { return _deferredQueue.Progress; } }
        public bool DeferredComplete { get { return  _state == AssetBundleManagerState.InitComplete && _deferredQueue.Complete; } }

        // It is a bit hard to figure out how to re init the bundle downloads. This sets the state properly so that the User can call StartDownload() again. 
        public void ResetDownloadState()
        {
            _state = AssetBundleManagerState.PreLoadComplete;
            FailedBundles = new List<string>();
        }
            
        public void StartDownload()
        {
            if (HasFlag(AssetBundleManagerOptions.IsEditor))
            {
                return;
            }

            AssetBundleDownloadUpdateDelegator.StartCo(StartDownloadCoroutine());
        }

        // Private
        IEnumerator StartDownloadCoroutine()
        {
            // Add downloads to queue
            while (_state != AssetBundleManagerState.PreLoadComplete)
            {
                yield return null;
            }

            foreach (KeyValuePair<string, BundlesDescriptor.Bundle> bundlePair in _manifest.Bundles)
            {
                if(!_immediateQueue.Contains(bundlePair.Key) && !_deferredQueue.Contains(bundlePair.Key))
                {
                    Logger.LogUi(LogLevel.VERBOSE, $"{"AssetBundleManager::StartDownload"}: Starting download of asset {bundlePair.Key}");
                    DownloadDefault(bundlePair);
                }
            }

            _state = AssetBundleManagerState.InitComplete;
        }

        void DownloadDefault(KeyValuePair<string, BundlesDescriptor.Bundle> bundlePair)
        {
            BundlesDescriptor.QualitySpec defaultQuality = bundlePair.Value.defaultQuality;

            if (!_dynamicAssets.ContainsKey(bundlePair.Key))
            {
                string uri = _urlBase + "/" + defaultQuality.fileName;
                AssetBundleDownload download = new AssetBundleDownload(bundlePair.Key, uri, defaultQuality.version, defaultQuality.crc);
				download.OnSuccess(delegate(AssetBundleDownload bundleDownload)
				{
					_dynamicAssets.Add(bundleDownload.Name, bundleDownload.AssetBundle);
				});

				download.OnError(DefaultOnError);

                if (defaultQuality.deferred)
                {
                    _deferredQueue[bundlePair.Key] = 0;
                    download.OnProgress(delegate(AssetBundleDownload bundleDownload) { _deferredQueue[bundlePair.Key] = bundleDownload.Progress; });
                    AssetBundleDownloadManager.QueueBackgroundDownload(download);
                }
                else
                {
                    _immediateQueue[bundlePair.Key] = 0;
                    download.OnProgress(delegate(AssetBundleDownload bundleDownload) { _immediateQueue[bundlePair.Key] = bundleDownload.Progress; });
                    AssetBundleDownloadManager.QueueDownload(download);
                }
            }
        }
            
        void DownloadHighQuality(KeyValuePair<string, BundlesDescriptor.Bundle> bundlePair)
        {
            BundlesDescriptor.QualitySpec highQuality = bundlePair.Value.highQuality;

            if (HasFlag(AssetBundleManagerOptions.DownloadHighQuality) && highQuality != null)
            {
                string uri = _urlBase + "/" + highQuality.fileName;
                AssetBundleDownload download = new AssetBundleDownload(bundlePair.Key, uri, highQuality.version, highQuality.crc);
				download.OnSuccess(delegate(AssetBundleDownload bundleDownload)
				{
					_assetCallbacks[bundleDownload.Name].ReplayCallbacks(bundleDownload.AssetBundle);
					_dynamicAssets[bundleDownload.Name].Unload(true);
					_dynamicAssets[bundleDownload.Name] = bundleDownload.AssetBundle;
				});
                
				download.OnError(delegate(AssetBundleDownload bundleDownload) { Debug.LogError(bundleDownload.Error); });
                AssetBundleDownloadManager.QueueBackgroundDownload(download);
            }
        }

        public Object LoadAsset(string path, Type systemTypeInstance = null)
        {
            if (string.IsNullOrEmpty(path))
            {
                Logger.LogUi(LogLevel.WARN, "Cant load an asset without a path");
                return null;
            }
            
            var pathContents = path.Split(new char[] { '/' });
            if (pathContents.Length < 2)
            {
                Logger.LogUi(LogLevel.WARN, $"{"AssetBundleManager::LoadAsset"}: Asset identifier {path} not in correct format. Supply a FOLDER/ASSETNAME style identifier");
                return null;
            }

            var folder = pathContents[0];
            var assetName = pathContents[1];

            return LoadAsset(folder, assetName, systemTypeInstance);
        }

        public Object LoadAsset(string bundleName, string assetName, Type systemTypeInstance = null)
        {
            Object asset = null;

            if (systemTypeInstance == typeof(UIAtlas))
            {
                systemTypeInstance = typeof(GameObject);
            }

            Logger.LogUi(LogLevel.DEBUG, $"{"AssetBundleManager::LoadAsset"}: Loading asset {assetName} from bundle {bundleName}");

            if (HasFlag(AssetBundleManagerOptions.IsEditor))
            {
#if UNITY_EDITOR
				var assetFullPath = $"Assets/EditorAssets/{bundleName}/{assetName}";
				var extensions = new string[]{ ".mp4", ".png", ".jpg", ".json", ".xml", ".prefab", ".svg", ".otf", ".ttf", ".mat", ".anim", ".cs", ".asset", ".txt", ".wav", ".mp3", ".bytes", ".spriteatlas" };
				foreach(var extension in extensions)
				{
					var testPath = assetFullPath + extension;
					asset = UnityEditor.AssetDatabase.LoadAssetAtPath(testPath, systemTypeInstance);
					if(asset != null)
						break;
				}
#endif
            }
            else if (_dynamicAssets.ContainsKey(bundleName))
            {
                asset = _dynamicAssets[bundleName].Load(assetName, systemTypeInstance);
            }
            else
            {
                Logger.LogUi(LogLevel.ERROR, "Unable to find '" + bundleName + "' in loaded bundles");
                asset = null;
            }
                

            if (asset == null)
            {
                Logger.LogUi(LogLevel.WARN, $"{"AssetBundleManager::LoadAsset"}: Asset identifier {assetName} not in correct format. Supply a FOLDER/ASSETNAME style identifier");
            }

            return asset;
        }

		public void LoadAsset<T>(string bundleName, string assetName, Action<T> callback)
		{
		    TrackCallBack(bundleName, assetName, callback);

            var loaded = LoadAsset(bundleName, assetName, typeof(T));
            if (typeof(T) == typeof(UIAtlas) && loaded is GameObject)
            {
                loaded = ((GameObject)loaded).GetComponent(typeof(T));
            }
            var asset = Convert.ChangeType(loaded, typeof(T));
		    callback((T)asset);
		}

		void TrackCallBack<T>(string bundleName, string assetName, Action<T> callback)
		{
			if (_trackCallbacks)
			{
				if (!_assetCallbacks.ContainsKey(bundleName))
				{
					_assetCallbacks.Add(bundleName, new CallbackContainer());
				}

                _assetCallbacks[bundleName].AddCallback(assetName, delegate(object o)
                {
                    callback((T) o);
                });
			}
		}

        public IEnumerator AttemptLoadLocalAssets()
        {
            string localManifest = string.Format("{0}/Bundles/assetManifest_{1}.json", ABUtilities.GetStreamingAssetsPath(), ABUtilities.GetApplicationSuffix());

            using (WWW data = new WWW(localManifest))
            {
                yield return data;

                if (string.IsNullOrEmpty(data.error))
                {
                    Logger.LogUi(LogLevel.VERBOSE, $"{"AssetBundleManager::DynamicLoadCoroutine"}: Found local manifest, attempting to load locally");
                    // We found a local version of a manifest we know about. Check if is up to date
                    BundlesDescriptor bundledManifest = BundlesDescriptor.FromJson(new JsonNode(data.text));
                    foreach (KeyValuePair<string, BundlesDescriptor.Bundle> bundlePair in bundledManifest.Bundles)
                    {
                        var name = bundlePair.Key;
						var quality = bundlePair.Value.defaultQuality;

						if (_manifest.Bundles.ContainsKey(name) && quality.version == _manifest.Bundles[name].defaultQuality.version && quality.crc == _manifest.Bundles[name].defaultQuality.crc)
						{
							// This bundle is up to date, load it locally
							var filepath = string.Format("{0}/Bundles/{1}", ABUtilities.GetStreamingAssetsPath(), quality.fileName);
                            Logger.LogUi(LogLevel.VERBOSE, "AssetBundleManager::DynamicLoadCoroutine: Loading asset locally: " + quality.fileName);

                            using (WWW www = new WWW(filepath))
                            {
                                yield return www;

                                if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
                                {
                                    _dynamicAssets.Add(name, www.assetBundle);
                                }
                            }
						}
                    }
                }
            }

            _state = AssetBundleManagerState.PreLoadComplete;
        }

        private bool HasFlag(AssetBundleManagerOptions opt) { return (_options & opt) == opt; }

        public void UnloadAll()
        {
            foreach(AssetBundle bundle in _dynamicAssets.Values)
            {
                bundle.Unload(true);
            }
        }

        //Hack functions to load assets from resources
        public Object ResourcesLoad(string name, Type systemTypeInstance)
        {
            return Resources.Load(name, systemTypeInstance);
        }

        public Object ResourcesLoad(string name)
        {
            return Resources.Load(name);
        }

        public void UnloadAsset(Object obj)
        {
            Resources.UnloadAsset(obj);
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type systemTypeInstance)
        {
            AssetBundleRequest bundle = null;

            var bundleContents = name.Split(new char[] { '/' });
            if (bundleContents.Length < 2)
            {
                Logger.LogUi(LogLevel.WARN, $"{"AssetBundleManager::LoadAssetAsync"}: Asset identifier {name} not in correct format. Supply a FOLDER/ASSETNAME style identifier");
                return bundle;
            }

            if (_dynamicAssets != null)
            {
                string bundleName = bundleContents[0];
                string bundleAssetName = bundleContents[1];
                
                Logger.LogUi(LogLevel.DEBUG, $"{"AssetBundleManager::LoadAssetAsync"}: Loading asset {bundleAssetName} from bundle {bundleName}");

                if (_dynamicAssets.ContainsKey(bundleName))
                {
                    bundle = _dynamicAssets[bundleName].LoadAsync(bundleAssetName, systemTypeInstance);
                }
            }

            if (bundle == null)
            {
                Logger.LogUi(LogLevel.DEBUG, $"{"AssetBundleManager::LoadAssetAsync"}: Asset not found: " + name);
            }

            return bundle;
        }

		public void SubscribeToBundleChange(string par1)
		{
			
		}

		void DefaultOnError(AssetBundleDownload bundleDownload)
		{
            Logger.LogUi(LogLevel.WARN, $"{"AssetBundleManager"}: Download {bundleDownload.Name} failed. Reason: {bundleDownload.Error}");

            if (!FailedBundles.Contains(bundleDownload.Name))
            {
                FailedBundles.Add(bundleDownload.Name);
            }

            if (_immediateQueue.Contains(bundleDownload.Name))
			{
				_immediateQueue.Remove(bundleDownload.Name);

                if (OnImmediateError != null) OnImmediateError(bundleDownload.Error);
			}

			if (_deferredQueue.Contains(bundleDownload.Name))
			{
				_deferredQueue.Remove(bundleDownload.Name);
			}
		}


    }
}
