/*
 * Fetches the asset manifest for this application and, when it arrives with content, sets up the
 * client's asset manager from it. Update starts the fetch as a coroutine on the client object and
 * subscribes to download errors, then keeps the tree running until the fetch callback marks it
 * finished. An empty manifest is logged and reported to the blackboard and the mediator as a
 * version-area error, and the next Update starts a new fetch.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Events;

using Belvevik.AssetBundleManager;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class LoadAssetVersionBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private bool _started;
        private bool _finished;
        private bool _requestFailed;
        
        /// <summary>
        /// Kept so that the fetch and the error message both use the same base URL.
        /// </summary>
        private string _urlBase;

        public LoadAssetVersionBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        ~LoadAssetVersionBehaviourTreeNode()
        {
            Startup.OnDownloadErrorInfo -= HandleDownloadErrorInfo;
        }

        public BehaviourState Update()
        {
            // makes version call.
            if (_started == false || _requestFailed)
            {
                _started = true;
                _requestFailed = false;
                Startup.OnDownloadErrorInfo += HandleDownloadErrorInfo;
                
                _urlBase = ClientSingleton.Instance.GameConfig.AssetBundleUrl;

                // The manifest name carries the application suffix, so each suffix fetches its own
                // manifest file.
                string manifestUrl = string.Format("/assetManifest_{0}.json", ABUtilities.GetApplicationSuffix());
                ClientSingleton.Instance.StartCoroutine(ABUtilities.FetchAssetManifest(_urlBase + manifestUrl, OnManifestFetch));
            }

            if(_finished == true)
            {
                Startup.OnDownloadErrorInfo -= HandleDownloadErrorInfo;
                return BehaviourState.BTN_SUCCESS;
            }

            return BehaviourState.BTN_RUNNING;
        }

        private void HandleDownloadErrorInfo(Startup.DownloadIssueType issue, string msg)
        {
            if(issue != Startup.DownloadIssueType.no_error)
            {
                _manager.SetBlackboardValue("load_error_message", null, msg);
                _manager.NotifyError(DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_VERSION, issue);
            }

            // Removes itself after any report, including no_error.
            Startup.OnDownloadErrorInfo -= HandleDownloadErrorInfo;
        }

        public void ResetState()
        {
            _started = false;
        }
        
        private void OnManifestFetch(string manifestText)
        {
            if (string.IsNullOrEmpty(manifestText) == true)
            {
                _requestFailed = true;

                string manifestUrl = string.Format("/assetManifest_{0}.json", ABUtilities.GetApplicationSuffix());
                string errorMessage = "LoadAssetVersionBehaviourTreeNode -> OnManifestFetch: manifest is empty. URL " + _urlBase + manifestUrl;
                Logger.LogUi(LogLevel.ERROR, errorMessage);
                this.HandleDownloadErrorInfo(Startup.DownloadIssueType.bundle_version_json_failed, errorMessage);
            }
            else
            {
                ClientSingleton.Instance.SetupAssetManager(_urlBase, manifestText);
                _finished = true;
            }
        }
    }
}
