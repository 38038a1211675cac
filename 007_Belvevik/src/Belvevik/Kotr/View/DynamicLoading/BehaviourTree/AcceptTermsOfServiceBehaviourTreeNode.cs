/*
 * A behaviour tree step that shows the terms-of-service alert once and then reports running until
 * the alert's callback fires. When the callback fires, it records acceptance with the accounts
 * service. On the next update it sets the blackboard values for the loading flow and reports
 * success.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Shared.Utility;
using UnityEngine;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class AcceptTermsOfServiceBehaviourTreeNode : IBehaviourTreeNode
    {
        DynamicLoadingNGUIMediator _manager;

        bool _accepted;        
        bool _started;

        public AcceptTermsOfServiceBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// The action argument is not checked, so any action the alert reports counts as
        /// acceptance.
        /// </summary>
        void HandleTOSAccepted(TOSAlert.Action action)
        {
            _accepted = true;

            _manager.GetAccountsService().AcceptTOS();
        }

        public BehaviourState Update()
        {
            if (!_started)
            {
                Utilities.ShowTOSAlert(HandleTOSAccepted);
                _started = true;
                // Returning running right after showing the alert keeps the tree on this node
                // while the player decides.
                return BehaviourState.BTN_RUNNING;
            }

            if (_accepted)
            {
                _manager.SetBlackboardValue("load_account_selected", null, true);
                _manager.SetBlackboardValue("load_tos_accept_required", null, false);
                return BehaviourState.BTN_SUCCESS;
            }
            else
                return BehaviourState.BTN_RUNNING;
        }


        /// <summary>
        /// Nothing is cleared here, so after a success both flags stay set and later updates return
        /// success at once.
        /// </summary>
        public void ResetState()
        {

        }
    }
}
