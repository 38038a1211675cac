using Belvevik.Lumberjack;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    /// <summary>
    /// Starts loading the settlement atlases once asset bundles exist, without waiting for them.
    /// </summary>
    public class LoadSettlementAssetsBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private bool _started;

        public LoadSettlementAssetsBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            // While there is no asset bundle manager nothing starts, and the node still succeeds,
            // so a later run can start the load.
            if (!_started && ClientSingleton.Instance.AssetBundleManager != null)
            {
                _started = true;

                // This is here mainly for testing script bypasses where AB's are not downloaded, but
                // this doesn't hurt to kick off during bootstrap anyway.
                ClientSingleton.Instance.SettlementBuildingsManager.LoadAtlases();
            }

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
            _started = false;
        }
    }
}
