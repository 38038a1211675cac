/*
 * Reports success once the client's settlement buildings manager says its assets are ready, and
 * keeps the tree running until then; the node holds no state, so ResetState has nothing to undo.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class AreSettlementAssetsLoadedBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;

        public AreSettlementAssetsLoadedBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        public BehaviourState Update()
        {
            return ClientSingleton.Instance.SettlementBuildingsManager.AssetsReady ? BehaviourState.BTN_SUCCESS : BehaviourState.BTN_RUNNING;
        }

        public void ResetState()
        {

        }
    }
}
