/*
 * Sets up login credentials on iOS once both the cloud check and social authentication have
 * finished. On an iPhone player, InnerUpdate latches load_cloud_finished from the blackboard into
 * _iCloudStuffDone and waits for the base's _SocialAuthenticateDone. When both are true it runs
 * RetrieveAppLoginCredentials once, then sets load_account_selected and returns success. On any
 * other platform it returns success at once without touching the account info.
 */
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree {
	public class IOSAccountDetailsBehaviourTreeNode : WaitForAccountDetailsBehaviourTreeNode {
		private bool _iCloudStuffDone;

		public IOSAccountDetailsBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float socialTimeout) : base(manager, socialTimeout) { }

		private void RetrieveAppLoginCredentials() {
			Logger.LogUi(LogLevel.INFO, "++++++++++++++ Do Cloud AccountDetection... ++++++++++++++");
			
			// Cloud account data wins over stored player-prefs data, and either one leaves the
			// account credentials as they are; only when neither exists is a new identity chosen.
			if((bool)(_manager.GetValueFromBlackboard("load_cloud_has_account_data", null))) {
				Logger.LogUi(LogLevel.INFO, "++++++++++++++ _iCloudHasAccountData ++++++++++++++");
            } else if (PlayerPrefs.HasKey("KotR-pp-HasLoginData")) {
                Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX has playerpref account data XXXXXXXXXXXXXXXXXX");
            } else {
				bool useUniqueUnityID = false;
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX _SocialAuthenticateSuccess:" + _SocialAuthenticateSuccess);
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Social.localUser.authenticated:" + Social.localUser.authenticated);
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Social.localUser.userName:" + Social.localUser.userName.ToLower());
				
				// Social credentials are used only if authentication succeeded, the local user is
				// still authenticated and the user name, lower-cased, differs from a fixed name;
				// every other case falls back to the device path below.
				if(_SocialAuthenticateSuccess && Social.localUser.authenticated) {
					if(!Social.localUser.userName.ToLower().Equals("lerpz")) {
						Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Creating new account info using Social id XXXXXXXXXXXXXXXXXX");
						// The account counts as new when the manager holds no credentials item for
						// this social id.
						bool new_account = _manager.GetCredentialsItemFromSocialId(Social.localUser.id) == null;
						_manager.AccountInfo.SetGameCenterCredentials(Social.localUser.id, 0, Social.localUser.userName,
															Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(),
															Utilities.CreateEncriptedPass(Social.localUser.id),
															Utilities.GetClientPlatformIDForDigitPlatformAPI(),
															new_account);
					} else {
						Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX lerpz was authenticated XXXXXXXXXXXXXXXXXX");
						useUniqueUnityID = true;
					}
				} else {
					Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX NO localUser socially authenticated XXXXXXXXXXXXXXXXXX");
					useUniqueUnityID = true;
				}
				
				if(useUniqueUnityID) {
					Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Creating new account info unique unity ID XXXXXXXXXXXXXXXXXX");
					var cred = _manager.GetPrimaryCredentials();
					if (cred != null) {
						_manager.AccountInfo.SetGenericCredentialsForMobile(cred.AdHocID, 0, string.Empty,
					  		Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(),
					  		cred.AdHocPassword, Utilities.GetClientPlatformIDForDigitPlatformAPI(),
					  		UserAccount.LoginSources.unknown, false);
					} else {
						// Without stored primary credentials the device's unique identifier is
						// used, and the blackboard records that this older id was chosen.
						_manager.SetBlackboardValue("load_old_device_id_used", null, true);
						_manager.AccountInfo.SetGenericCredentialsForMobile(SystemInfo.deviceUniqueIdentifier, 0, string.Empty,
					  		Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(),
					  		Utilities.CreateEncriptedPass(SystemInfo.deviceUniqueIdentifier), Utilities.GetClientPlatformIDForDigitPlatformAPI(),
					  		UserAccount.LoginSources.unknown, true);
					}
				}
			}

			// Runs on every path, including the cloud and player-prefs ones: the push token comes
			// from the blackboard, and the social-update flag is cleared before detection is
			// marked done.
			_manager.AccountInfo.PushDeviceToken = (string)_manager.GetBlackboardInfoFromValues("DevicePushNotificationToken", null).Value;
			_manager.SetBlackboardValue("process_social_authentication_updated", null, false);
			
			_AccountDetectionDone = true;
		}
		
		//================================================================
		// Overrides
		//================================================================
		protected override BehaviourState InnerUpdate() {
			if(Application.platform == RuntimePlatform.IPhonePlayer) {
				if (!_AccountDetectionInProgress) {
					if(!_iCloudStuffDone) {
						_iCloudStuffDone = (bool)_manager.GetValueFromBlackboard("load_cloud_finished", null);
					}
					_AccountDetectionInProgress = _iCloudStuffDone && _SocialAuthenticateDone;
					
					if (_AccountDetectionInProgress) {
						RetrieveAppLoginCredentials();
					}
				}
				
				if (!_AccountDetectionDone) {
					return BehaviourState.BTN_RUNNING;
				}
	
				_manager.SetBlackboardValue("load_account_selected", null, true);
				return BehaviourState.BTN_SUCCESS;	
			}
			
			return BehaviourState.BTN_SUCCESS;
		}

		/// <summary>
		/// Only the in-progress flag is cleared; the latched cloud result stays, so after a reset
		/// detection can run again as soon as the base reports social authentication done.
		/// </summary>
		protected override void InnerReset() { _AccountDetectionInProgress = false; }
	}
}
