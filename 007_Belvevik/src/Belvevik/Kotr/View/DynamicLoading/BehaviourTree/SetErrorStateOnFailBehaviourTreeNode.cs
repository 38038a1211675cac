/*
 * Passes its child's result through unchanged and, when the child reports BTN_FAILURE, raises the
 * mediator's load_error_occured blackboard flag.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class SetErrorStateOnFailBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private IBehaviourTreeNode _childNode;
        public SetErrorStateOnFailBehaviourTreeNode(DynamicLoadingNGUIMediator manager, IBehaviourTreeNode childNode)
        {
            _manager = manager;
            _childNode = childNode;
        }

        public Belvevik.Kotr.Utility.BehaviourTree.BehaviourState Update()
        {
            BehaviourState state = _childNode.Update();
            // BTN_FAILURE_DONT_RETRY does not set the flag. The flag is set again on every failing
            // Update and is never cleared here.
            if (state == Belvevik.Kotr.Utility.BehaviourTree.BehaviourState.BTN_FAILURE)
            {
                _manager.SetBlackboardValue("load_error_occured", null, true);    
            }
            return state;
        }

        public void ResetState()
        {
            _childNode.ResetState();
        }
    }
}
