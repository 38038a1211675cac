/*
 * Starts the client's asset load once and keeps the tree running until the UI model has a client
 * config, which it takes as the sign that loading is done. It then sets progress to 95% and sends
 * an asset-loading-completed funnel event. ResetState allows the load to be started again.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class LoadAssetsBehaviourTreeNode : IBehaviourTreeNode
    {
        private bool _loadStarted;
        private DynamicLoadingNGUIMediator _manager;

        public LoadAssetsBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            if(!_loadStarted)
            {
                ClientSingleton.Instance.LoadAssets();
                _loadStarted = true;
            }
            if (ClientSingleton.Instance.UiModel.ClientConfig == null)
            {
                return BehaviourState.BTN_RUNNING;
            }

            _manager.PercentageComplete = 0.95f;

            MetricsManager metricsManager = ClientSingleton.Instance.MetricsManager;
            metricsManager.SendFunnelEvent("fte_p02", "assetloading_completed");

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {
            _loadStarted = false;
        }
    }
}
