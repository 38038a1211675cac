/*
 * Asks the mediator to move the loading screen to a fixed target UI state and succeeds
 * immediately.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SetUIStateBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private DynamicLoadingNGUI.DynamicLoadingUIState _state;
        public SetUIStateBehaviourTreeNode(DynamicLoadingNGUIMediator manager, DynamicLoadingNGUI.DynamicLoadingUIState state)
        {
            _manager = manager;
            _state = state;
        }
        public Belvevik.Kotr.Utility.BehaviourTree.BehaviourState Update()
        {
            // Called on every tick this node receives, with no latch, so the request is repeated
            // each time the tree reaches it.
            _manager.SetTargetUIState(_state);
            return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_SUCCESS;
        }

        public void ResetState()
        {}
    }
}
