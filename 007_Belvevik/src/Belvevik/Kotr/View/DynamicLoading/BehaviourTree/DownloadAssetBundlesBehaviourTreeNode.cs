using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Kotr.Events;

using Belvevik.Lumberjack;


namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    /// <summary>
    /// Starts the immediate asset bundle download once and reports progress until it finishes.
    /// Errors go to the mediator.
    /// </summary>
    public class DownloadAssetBundlesBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private bool init = false;
        
        public DownloadAssetBundlesBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Detaches the download error handler in case it was never removed by a finish or an
        /// error.
        /// </summary>
        ~DownloadAssetBundlesBehaviourTreeNode()
        {
            Startup.OnDownloadErrorInfo -= HandleOnDownloadErrorInfo;
        }

        public BehaviourState Update()
        {
            //if this is the first run, start the immediate download check
            if(!init)
            {
                // Subscribed only on the first frame. ResetState leaves init set, so a rerun
                // neither subscribes nor restarts the download.
                ClientSingleton.Instance.AssetBundleManager.OnImmediateError += OnDownloadError;
                Startup.OnDownloadErrorInfo += HandleOnDownloadErrorInfo;
                ClientSingleton.Instance.AssetBundleManager.StartDownload();
                init = true;
            }
            
            //if the immediate download is complete, send some metrics info, set the blackboard value, and proceed
            if (ClientSingleton.Instance.AssetBundleManager.ImmediateComplete)
            {
                Startup.OnDownloadErrorInfo -= HandleOnDownloadErrorInfo;
                MetricsManager metricsManager = ClientSingleton.Instance.MetricsManager;
                metricsManager.SendFunnelEvent("fte_p02", "asset_bundles_done");
                _manager.SetBlackboardValue("load_asset_manager_done", true);
                return BehaviourState.BTN_SUCCESS;
            }

            //if we're not done, calculate the percentage done based on the amount downloaded and keep going
            _manager.PercentageComplete = ClientSingleton.Instance.AssetBundleManager.ImmediateProgress;
            return BehaviourState.BTN_RUNNING;

        }


        private void OnDownloadError(string obj)
        {
            HandleOnDownloadErrorInfo(DownloadIssueType.asset_failed, obj);
            // Unsubscribed right after the first error, so a single failure is reported only once.
            ClientSingleton.Instance.AssetBundleManager.OnImmediateError -= OnDownloadError;
            
            //clear the resuable state for the asset bundle manager, so we cleanly fail out of the loop
            ClientSingleton.Instance.AssetBundleManager.ResetDownloadState();
        }
        
        private void HandleOnDownloadErrorInfo(DownloadIssueType issue, string msg)
        {
            // A none issue is ignored and leaves the handler attached.
            if (issue != DownloadIssueType.no_error)
            {
                _manager.SetBlackboardValue("load_error_message", msg);
                _manager.NotifyError(DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_BUNDLES, issue);
                Startup.OnDownloadErrorInfo -= HandleOnDownloadErrorInfo;
            }
        }

        public void ResetState()
        {
            // noop; this node has internal state but no need to reset it.
        }
    }
}
