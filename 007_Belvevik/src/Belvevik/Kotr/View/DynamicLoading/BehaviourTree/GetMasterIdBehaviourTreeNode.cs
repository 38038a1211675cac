/*
 * Resolves the master id from the master session as a retryable network step. MakeRequest calls
 * the accounts service, and the completion event drives HandleChildCallback. Any failure writes
 * the load_error blackboard keys with the account-detection area and type master_id_failed, where
 * ErrorDisplayBehaviourTreeNode picks them up.
 */
using static Belvevik.Kotr.Events.Accounts;
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.Server;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree {
	public class GetMasterIdBehaviourTreeNode : RetryableNetworkNode {
		public GetMasterIdBehaviourTreeNode(DynamicLoadingNGUIMediator manager) : base(manager) { }

		//================================================================
		// Overrides
		//================================================================
		protected override void HandleChildCallback(int code, string msg) {
			_state = code == StatusCodes.Success ? InnerState.completed_ok : InnerState.completed_failed;
			Code = code;
			Message = msg;
			if(code != StatusCodes.Success) {
				_manager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
				_manager.SetBlackboardValue("load_error_type", null, DownloadIssueType.master_id_failed);
				_manager.SetBlackboardValue("load_error_subtype", null, Code);
				_manager.SetBlackboardValue("load_error_message", null, Message);
				// A blacklisted device account ends in completed_failed_dont_retry, so the base
				// node does not request again, while the error keys are still set.
				if(code == StatusCodes.DeviceAccountBlackListed) {
					_state = InnerState.completed_failed_dont_retry;
				}
			}
			UnregisterEvents();
		}
		
		protected override void RegisterChildEvents() {
			// The remove-then-add pair keeps the handler subscribed exactly once.
			Belvevik.Kotr.Events.Accounts.OnGetMasterIdRequestCompleted -= HandleChildCallback;
			Belvevik.Kotr.Events.Accounts.OnGetMasterIdRequestCompleted += HandleChildCallback;
		}
		
		protected override void UnregisterChildEvents() {
			Belvevik.Kotr.Events.Accounts.OnGetMasterIdRequestCompleted -= HandleChildCallback;
		}
				
		protected override void MakeRequest() {
			_manager.GetAccountsService().GetMasterIdFromMasterSession();
		}
	}
}
