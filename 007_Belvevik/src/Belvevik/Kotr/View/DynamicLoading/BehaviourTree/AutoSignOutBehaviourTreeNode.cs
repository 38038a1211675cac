/*
 * Signs out the stored primary ad-hoc credentials as one behaviour tree step. The first Update
 * asks the manager to remove them, and the node then reports running until the manager's
 * NotifyAutoSignoutCompletedDelegate fires. If there are no primary credentials it logs an error
 * and finishes at once. On finishing it unsubscribes and sets signout_on_scene_load to false.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class AutoSignOutBehaviourTreeNode : IBehaviourTreeNode
    {
        private DynamicLoadingNGUIMediator _manager;
        private bool _started = false;
        private bool _completed = false;
        
        public AutoSignOutBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Unsubscribes from the manager's delegate when the node is finalized.
        /// </summary>
        ~AutoSignOutBehaviourTreeNode()
        {
            _manager.NotifyAutoSignoutCompletedDelegate -= HandleSignoutCompleteDelegate;
        }

        private void HandleSignoutCompleteDelegate()
        {
            _completed = true;
        }
        
        public BehaviourState Update()
        {
            if(!_started)
            {
                DynamicLoadingNGUIMediator.AdHocCredentialsItem thing = _manager.GetPrimaryCredentials();
                if(thing != null)
                {
                    _started = true;
                    
                    // Subscribes before the removal call, so a completion raised during that call
                    // is still caught.
                    _manager.NotifyAutoSignoutCompletedDelegate += HandleSignoutCompleteDelegate;
                    _manager.RemoveAdhocCredentialsFromAccount(_manager.GetPrimaryCredentials().AdHocID, true);
                }
                else
                {
                    Logger.LogUi(LogLevel.ERROR, "Primary credentials not found when trying to sign out automatically");
                    _started = true;
                    _completed = true;
                }
            }
            
            if(_completed)
            {
                _manager.NotifyAutoSignoutCompletedDelegate -= HandleSignoutCompleteDelegate;
                _manager.SetBlackboardValue("signout_on_scene_load", false);
                return BehaviourState.BTN_SUCCESS;
            }
            else
            {
                return BehaviourState.BTN_RUNNING;
            }
        }

        /// <summary>
        /// Lets the sign-out run again on the next Update; it does not change the delegate
        /// subscription.
        /// </summary>
        public void ResetState()
        {
            _started = false;
            _completed = false;
        }
    }
}
