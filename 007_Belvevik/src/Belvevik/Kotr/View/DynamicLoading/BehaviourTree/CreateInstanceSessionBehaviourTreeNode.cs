/*
 * Requests an instance session through the accounts service as a retryable network step. The base
 * RetryableNetworkNode calls MakeRequest, and the completion event reaches HandleChildCallback,
 * which sets the node state and the blackboard values that steer the next step.
 */
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Events;
using static Belvevik.Kotr.Events.Startup;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class CreateInstanceSessionBehaviourTreeNode : RetryableNetworkNode
    {
        public CreateInstanceSessionBehaviourTreeNode(DynamicLoadingNGUIMediator manager)
            : base(manager)
        {
        }

        protected override void HandleChildCallback(int code, string msg)
        {
            // Only 200 counts as success. Any other code fills the blackboard error fields, and
            // code 16 becomes a failure the node must not retry.
            _state = code == 200 ? InnerState.completed_ok : InnerState.completed_failed;
            Code = code;
            Message = msg;
            if (code != 200)
            {
                _manager.SetBlackboardValue("load_error_area", DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
                _manager.SetBlackboardValue("load_error_type", DownloadIssueType.instance_session_failed);
                _manager.SetBlackboardValue("load_error_subtype", Code);
                _manager.SetBlackboardValue("load_error_message", Message);

                if (Code == 16)
                {
                    _state = InnerState.completed_failed_dont_retry;
                }
            }
            else
            {
                // On success the next step is chosen through the blackboard: terms-of-service
                // acceptance when TOSUrls is set, account selection otherwise.
                if (_manager.AccountInfo.TOSUrls != null)
                {
                    _manager.SetBlackboardValue("load_tos_accept_required", true);
                }
                else
                {
                    _manager.SetBlackboardValue("load_account_selected", true);
                }
            }
            UnregisterEvents();
        }

        protected override void RegisterChildEvents()
        {
            // Removing the handler before adding it keeps a single subscription even if
            // registration runs more than once.
            Accounts.OnCreateInstanceSessionCompleted -= HandleChildCallback;
            Accounts.OnCreateInstanceSessionCompleted += HandleChildCallback;
        }

        protected override void UnregisterChildEvents()
        {
            Accounts.OnCreateInstanceSessionCompleted -= HandleChildCallback;
        }

        protected override void MakeRequest()
        {
            _manager.GetAccountsService().CreateInstanceSession();
        }
    }
}
