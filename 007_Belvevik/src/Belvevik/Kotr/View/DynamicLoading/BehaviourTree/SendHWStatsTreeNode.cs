/*
 * Sends the device hardware statistics for the current account's master id and session once, as
 * one step of the loading behaviour tree.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SendHWStatsTreeNode : IBehaviourTreeNode
    {
        /// <summary>
        /// Set only after a send. Once it is true, Update returns success at once, and ResetState
        /// leaves it set, so the stats go out at most once per node.
        /// </summary>
        private bool _sentHWStats;
        DynamicLoadingNGUIMediator _mediatingManager;
        public SendHWStatsTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _mediatingManager = manager;
        }

        public Belvevik.Kotr.Utility.BehaviourTree.BehaviourState Update()
        {
            if (_sentHWStats)
            {
                return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
            }

            MetricsManager metricsManager = ClientSingleton.Instance.MetricsManager;
            // Each missing prerequisite logs a warning and still returns success, so the loading
            // tree never stalls here. The flag stays false, and a later Update tries the send
            // again.
            if (metricsManager == null)
            {
                Logger.LogUi(LogLevel.WARN, "SendHWStatsTreeNode: MetricsMan is null error");
                return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
            }
            if (_mediatingManager == null)
            {
                Logger.LogUi(LogLevel.WARN, "SendHWStatsTreeNode: parent mediator is null error");
                return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
            }
            if (_mediatingManager.AccountInfo == null)
            {
                Logger.LogUi(LogLevel.WARN, "SendHWStatsTreeNode: account info is null error");
                return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
            }
            // A master session id equal to the empty string counts as not ready.
            if (_mediatingManager.AccountInfo.MasterSessionId == string.Empty)
            {
                Logger.LogUi(LogLevel.WARN, "SendHWStatsTreeNode: empty master session");
                return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
            }
            metricsManager.SendHardwareStats(_mediatingManager.AccountInfo.MasterId, _mediatingManager.AccountInfo.MasterSessionId);
            _sentHWStats = true;

            return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {}
    }
}
