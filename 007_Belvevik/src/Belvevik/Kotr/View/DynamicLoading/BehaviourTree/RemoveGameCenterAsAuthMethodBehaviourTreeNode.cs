/*
 * Removes a Game Center sign-in method from the current account as a retryable network request
 * and, on success, clears that username from the stored credentials. MakeRequest sends a removal
 * for the first Game Center method it finds, or reports an immediate 200 when there is none.
 * HandleChildCallback turns the result code into the completed state, fills in error details on
 * failure and unregisters the events.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class RemoveGameCenterAsAuthMethodBehaviourTreeNode : RetryableNetworkNode
    {
        private string _gcUsername = string.Empty;

        public RemoveGameCenterAsAuthMethodBehaviourTreeNode(DynamicLoadingNGUIMediator manager) : base(manager)
        {
            
        }

        protected override void RegisterChildEvents()
        {
            // Removing before adding keeps the handler subscribed only once, even if registration
            // runs more than once.
            Accounts.OnRemoveAuthenticationMethodCompleted -= HandleChildCallback;
            Accounts.OnRemoveAuthenticationMethodCompleted += HandleChildCallback;
        }

        protected override void UnregisterChildEvents()
        {
            Accounts.OnRemoveAuthenticationMethodCompleted -= HandleChildCallback;
        }

        protected override void MakeRequest()
        {
            bool hasGC = false;
            UserAccount account = _manager.AccountInfo;
            // Cleared before each attempt, so a retry that finds no Game Center method does not
            // touch credentials from an earlier attempt.
            _gcUsername = string.Empty;
            for (int i = 0; i < account.AuthenticationMethods.Count; ++i)
            {
                if (account.AuthenticationMethods[i].Source == UserAccount.LoginSources.game_center)
                {
                    hasGC = true;
                    _gcUsername = account.AuthenticationMethods[i].Username;
                    _manager.GetAccountsService().RemoveAuthenticationMethod(UserAccount.LoginSources.game_center.ToString(), account.AuthenticationMethods[i].Username);
                    break;
                }
            }

            if (!hasGC)
            {
                HandleChildCallback(200, string.Empty);
            }
        }

        protected override void HandleChildCallback(int code, string msg)
        {
            // Only code 200 counts as success. Any other code, for example 500, marks the node
            // failed and writes the unlink error to the blackboard.
            _state = code == 200 ? InnerState.completed_ok : InnerState.completed_failed;
            Code = code;
            Message = msg;

            if (code != 200)
            {
                _manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
                _manager.SetBlackboardValue("load_error_type", null, Startup.DownloadIssueType.unlink_game_center_failed);
				_manager.SetBlackboardValue("load_error_subtype", null, Code);
                _manager.SetBlackboardValue("load_error_message", null, Message);
            }
            else if (!string.IsNullOrEmpty(_gcUsername))
            {
                // Remove for next login
                DynamicLoadingNGUIMediator.AdHocCredentialsItem gameCenterCredentials = _manager.GetCredentialsItemFromSocialId(_gcUsername);
                gameCenterCredentials.SocialID = string.Empty;
                _manager.SaveAdHocCredentialsToPlayerPrefs();
            }

            UnregisterEvents();
        }
    }
}
