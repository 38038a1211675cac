/*
 * Fills in the manager's account info with login credentials for editor runs, then reports success
 * to the behaviour tree. On the first InnerUpdate it marks detection in progress and calls
 * RetrieveAppLoginCredentials. That call works synchronously and sets _AccountDetectionDone, so
 * the same update already sets load_account_selected on the blackboard and returns success.
 */
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.Platform;
using static Belvevik.Kotr.Events.Startup;
using static Belvevik.Kotr.Events.Accounts;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree {
	public class EditorAccountDetailsBehaviourTreeNode : WaitForAccountDetailsBehaviourTreeNode {
		public EditorAccountDetailsBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float socialTimeout) : base(manager, socialTimeout) { }

		/// <summary>
		/// Prefers the manager's stored primary ad-hoc credentials, and falls back to the device's
		/// unique identifier only when there are none, with a password derived from that
		/// identifier. The final flag is false for stored credentials and true for device-derived
		/// ones.
		/// </summary>
		private void RetrieveAppLoginCredentials() {
			DynamicLoadingNGUIMediator.AdHocCredentialsItem cred = _manager.GetPrimaryCredentials();

			if (cred != null) {
				_manager.AccountInfo.SetGenericCredentialsForMobile(cred.AdHocID, 0, string.Empty,
				  	Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(),
				  	cred.AdHocPassword, Utilities.GetClientPlatformIDForDigitPlatformAPI(),
				  	UserAccount.LoginSources.unknown, false);
			} else {
				_manager.AccountInfo.SetGenericCredentialsForMobile(SystemInfo.deviceUniqueIdentifier, 0, string.Empty,
				  	Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(),
				  	Utilities.CreateEncriptedPass(SystemInfo.deviceUniqueIdentifier), Utilities.GetClientPlatformIDForDigitPlatformAPI(),
				  	UserAccount.LoginSources.unknown, true);
			}

			_AccountDetectionDone = true;
		}

		//================================================================
		// Overrides
		//================================================================
		protected override BehaviourState InnerUpdate() {
			if (!_AccountDetectionInProgress) {
				_AccountDetectionInProgress = true;
				RetrieveAppLoginCredentials();
			}

			if (!_AccountDetectionDone) {
				return BehaviourState.BTN_RUNNING;
			}

			_manager.SetBlackboardValue("load_account_selected", null, true);

			return BehaviourState.BTN_SUCCESS;
		}

		protected override void InnerReset() { }
	}
}
