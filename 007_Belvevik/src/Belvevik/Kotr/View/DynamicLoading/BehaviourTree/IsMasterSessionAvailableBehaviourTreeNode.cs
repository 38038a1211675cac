/*
 * Sets load_has_master_session from whether the account holds a non-empty master session ID, and
 * always succeeds. When a session exists, it sends an account-detected funnel event on every such
 * Update.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class IsMasterSessionAvailableBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private MetricsManager _metricsManager;

        public IsMasterSessionAvailableBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
            _metricsManager = ClientSingleton.Instance.MetricsManager;
        }

        public BehaviourState Update()
        {
            bool result = !string.IsNullOrEmpty(_manager.AccountInfo.MasterSessionId);
            _manager.SetBlackboardValue("load_has_master_session", null, result);

            if (result)
            {
                // The metrics manager may not exist yet when the node is constructed, so it is
                // fetched again on first use.
                if (_metricsManager == null)
                {
                    _metricsManager = ClientSingleton.Instance.MetricsManager;
                }

                _metricsManager.SendFunnelEvent("fte_p02", "account_detected");
            }

            return BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {

        }
    }
}
