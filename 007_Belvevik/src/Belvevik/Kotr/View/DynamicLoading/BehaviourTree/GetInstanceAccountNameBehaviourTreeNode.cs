/*
 * Fetches the instance accounts for the master id as a retryable network step. MakeRequest asks
 * the accounts service, and the completion event feeds HandleChildCallback. A failure is published
 * through the load_error blackboard keys under the account-detection area with type
 * instance_account_failed.
 */
using static Belvevik.Kotr.Events.Accounts;
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Shared.Server;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree {
	public class GetInstanceAccountNameBehaviourTreeNode : RetryableNetworkNode {
		public GetInstanceAccountNameBehaviourTreeNode(DynamicLoadingNGUIMediator manager) : base(manager) { }

		//================================================================
		// Overrides
		//================================================================
		protected override void HandleChildCallback(int code, string msg) {
			_state = code == StatusCodes.Success ? InnerState.completed_ok : InnerState.completed_failed; 
			Code = code;
			Message = msg;
			if(code != StatusCodes.Success) {
				_manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
				_manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.instance_account_failed);
				_manager.SetBlackboardValue("load_error_subtype", null, Code);
				_manager.SetBlackboardValue("load_error_message", null, Message);
				// An InvalidUser code is final: the state becomes completed_failed_dont_retry, so
				// the error keys above are still written but the base node is told not to repeat
				// the request.
				if(code == StatusCodes.InvalidUser) {
					_state = InnerState.completed_failed_dont_retry;
				}
			}
			UnregisterEvents();
		}
		protected override void RegisterChildEvents() {
			// Unsubscribing first means repeated registration leaves just one handler.
			Belvevik.Kotr.Events.Accounts.OnGetInstanceAccountsRequestCompleted -= HandleChildCallback;
			Belvevik.Kotr.Events.Accounts.OnGetInstanceAccountsRequestCompleted += HandleChildCallback;
		}
		
		protected override void UnregisterChildEvents() {
			Belvevik.Kotr.Events.Accounts.OnGetInstanceAccountsRequestCompleted -= HandleChildCallback;
		}
		
		protected override void MakeRequest() {
			_manager.GetAccountsService().GetInstanceAccountsFromMasterId();
		}
	}
}
