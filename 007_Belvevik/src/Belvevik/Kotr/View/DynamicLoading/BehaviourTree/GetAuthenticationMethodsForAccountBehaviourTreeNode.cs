/*
 * Runs the accounts service's authentication-methods lookup as a retryable network step and turns
 * its completion into the node's state. RegisterChildEvents hooks the completion event,
 * MakeRequest starts the call, and HandleChildCallback records the result. On failure it writes
 * the four load_error keys that ErrorDisplayBehaviourTreeNode reads to show the account-detection
 * error.
 */
using static Belvevik.Kotr.Events.Accounts;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Model.Platform;
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Shared.Server;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	public class GetAuthenticationMethodsForAccountBehaviourTreeNode : RetryableNetworkNode {
		public GetAuthenticationMethodsForAccountBehaviourTreeNode(DynamicLoadingNGUIMediator manager) : base(manager) {}

		protected override void RegisterChildEvents() {
			// Removing before adding keeps a single subscription even if registration runs more
			// than once.
			Belvevik.Kotr.Events.Accounts.OnGetAuthenticationMethodsCompleted -= HandleChildCallback;
			Belvevik.Kotr.Events.Accounts.OnGetAuthenticationMethodsCompleted += HandleChildCallback;
		}
		
		protected override void UnregisterChildEvents() {
			Belvevik.Kotr.Events.Accounts.OnGetAuthenticationMethodsCompleted -= HandleChildCallback;
		}
		
		protected override void MakeRequest() {
			_manager.GetAccountsService().GetAuthenticationMethodsForAccount();
		}
		
		protected override void HandleChildCallback(int code, string msg) {
			_state = code == StatusCodes.Success ? InnerState.completed_ok : InnerState.completed_failed;
			
			Code = code;
			Message = msg;
			if(code != StatusCodes.Success) {
				_manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
				_manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.get_authentication_methods_for_account_failed);
				_manager.SetBlackboardValue("load_error_subtype", null, Code);
				_manager.SetBlackboardValue("load_error_message", null, Message);
			}
			// Detaches from the completion event through the base class once a result is recorded.
			UnregisterEvents();
		}
	}
}
