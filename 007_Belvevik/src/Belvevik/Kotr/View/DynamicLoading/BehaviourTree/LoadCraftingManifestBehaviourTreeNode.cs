/*
 * Waits for the crafting manifest manager to report that it has finished, keeping the tree running
 * until then. This node does not start the load. On its first Update it only sets progress to 2%
 * and subscribes to download errors, which are written to the blackboard and reported to the
 * mediator under the bundles area.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Events;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class LoadCraftingManifestBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private bool _started;

        private CraftingManifestManager _craftingManifestManager;
        
        public LoadCraftingManifestBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            _craftingManifestManager = ClientSingleton.Instance.CraftingManifestManager;
        }

        ~LoadCraftingManifestBehaviourTreeNode()
        {
            Startup.OnDownloadErrorInfo -= HandleDownloadErrorInfo;
        }

        public BehaviourState Update()
        {
            if (!_started)
            {
                _started = true;
                Startup.OnDownloadErrorInfo += HandleDownloadErrorInfo;

                _manager.PercentageComplete = 0.02f;
            }

            // Unsubscribed on success so that later download errors are not attributed to this
            // node.
            if (_craftingManifestManager.Finshed)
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
                _manager.NotifyError(DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_BUNDLES, issue);
            }

            // The handler drops itself after the first report, whether or not it was an error, so
            // only one issue is forwarded.
            Startup.OnDownloadErrorInfo -= HandleDownloadErrorInfo;
        }

        public void ResetState()
        {
            _started = false;
        }
    }
}
