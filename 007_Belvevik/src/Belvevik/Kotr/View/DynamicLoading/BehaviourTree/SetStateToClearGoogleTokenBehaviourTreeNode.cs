/*
 * Wraps a child node and turns a no-retry failure with blackboard error subtype 22 into one pass
 * that clears the Google token. That pass raises flags to clear the token, redo account selection
 * and force two checks to reset, then reports RUNNING. If load_google_token_cleared is already
 * true, the failure is passed on, and every other result is returned unchanged.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;


namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SetStateToClearGoogleTokenBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private IBehaviourTreeNode _childNode;
        
        public SetStateToClearGoogleTokenBehaviourTreeNode(DynamicLoadingNGUIMediator manager, IBehaviourTreeNode childNode)
        {
            _manager = manager;
            _childNode = childNode;
        }

        public Belvevik.Kotr.Utility.BehaviourTree.BehaviourState Update()
        {
            BehaviourState retState = _childNode.Update();
            // Both blackboard reads are unboxing casts, so the stored values must be an int and a
            // bool.
            if (retState == Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_FAILURE_DONT_RETRY &&
                (int)_manager.GetValueFromBlackboard("load_error_subtype", null) == 22)
            {
                if ((bool)_manager.GetValueFromBlackboard("load_google_token_cleared", null))
                {
                    return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_FAILURE_DONT_RETRY;
                }
                _manager.SetBlackboardValue("load_clear_google_token", null, true);
                _manager.SetBlackboardValue("load_account_selected", null, false);
                _manager.SetBlackboardValue("load_force_reset_master_session_check", null, true);
                _manager.SetBlackboardValue("load_force_reset_account_detection", null, true);
                // RUNNING keeps the parent ticking this node, so the raised flags can take effect
                // before the child is judged again.
                return Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_RUNNING;
            }
            return retState;
        }

        public void ResetState()
        {
            _childNode.ResetState();
        }
        
    }
}
