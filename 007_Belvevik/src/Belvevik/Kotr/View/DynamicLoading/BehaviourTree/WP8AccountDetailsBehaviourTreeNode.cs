/*
 * Detects login credentials on Windows Phone 8 during loading and stores them in the manager's
 * account info; on any other platform the step succeeds at once. The base class refreshes the
 * social flags from the blackboard before each InnerUpdate call. Detection runs synchronously
 * inside InnerUpdate. On WP8, the first tick after a reset therefore finishes it, sets
 * load_account_selected and returns success.
 */
namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
	using System;
	using Belvevik.Kotr.Model.Platform;
	using Belvevik.Kotr.Utility.BehaviourTree;
	using Belvevik.Kotr.View.DynamicLoading.Mediators;
	using Belvevik.Lumberjack;
	using Belvevik.Shared.Utility;
	using UnityEngine;

	public class WP8AccountDetailsBehaviourTreeNode : WaitForAccountDetailsBehaviourTreeNode
	{
		/// <summary>
		/// InnerReset does not clear this flag, so once it is set, the load_cloud_finished
		/// blackboard read is skipped for the rest of the node's life.
		/// </summary>
		private bool _cloudStuffDone;

		public WP8AccountDetailsBehaviourTreeNode( DynamicLoadingNGUIMediator manager, float socialTimeout ) : base( manager, socialTimeout )
		{
		}

		private void RetrieveAppLoginCredentials()
		{
			Logger.LogUi(LogLevel.INFO, "++++++++++++++ WP8AccountDetailsBehaviourTreeNode Do Cloud AccountDetection... ++++++++++++++");

			// Base Update reads load_social_completed again on the next tick and overwrites this
			// value.
			_SocialAuthenticateDone = true;
			_cloudStuffDone = true;

			// When stored login data exists, account info gets no new credentials here; only the
			// push token and flags below are set.
			if ( PlayerPrefs.HasKey( "KotR-pp-HasLoginData" ) ) 
			{
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX WP8AccountDetailsBehaviourTreeNode has playerpref account data XXXXXXXXXXXXXXXXXX");
			}
			else
			{ 

				bool AllSocialFailed = true;

				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX WP8AccountDetailsBehaviourTreeNode _SocialAuthenticateSuccess:" + _SocialAuthenticateSuccess );

				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Social.localUser.authenticated:"+Social.localUser.authenticated );
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Social.localUser.userName:"+Social.localUser.userName.ToLower() );
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX NO localUser socially authenticated XXXXXXXXXXXXXXXXXX");

				
				// Set true on every path, so without stored login data the credential branch
				// always runs.
				AllSocialFailed = true;
				
				if ( AllSocialFailed )
				{
					Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX WP8AccountDetailsBehaviourTreeNode Creating new account info unique unity ID XXXXXXXXXXXXXXXXXX");
					DynamicLoadingNGUIMediator.AdHocCredentialsItem toUse;
					// Saved primary ad hoc credentials take precedence over the device identifier.
					var tmp = toUse = _manager.GetPrimaryCredentials();
					
					if(tmp != null)
					{
						_manager.AccountInfo.SetGenericCredentialsForMobile( toUse.AdHocID, 0, string.Empty, Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(), toUse.AdHocPassword, Utilities.GetClientPlatformIDForDigitPlatformAPI(), UserAccount.LoginSources.unknown, false );
					}
					else
					{
						// Without saved credentials, the device unique identifier becomes the
						// login ID and, through CreateEncriptedPass, the source of the password.
						// The blackboard flag records this, and UnlinkDeviceIdBehaviourTreeNode
						// sets it back to false after a successful unlink.
						_manager.SetBlackboardValue( "load_old_device_id_used", null, true );
						_manager.AccountInfo.SetGenericCredentialsForMobile( SystemInfo.deviceUniqueIdentifier, 0, string.Empty, Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(), Utilities.CreateEncriptedPass( SystemInfo.deviceUniqueIdentifier ), Utilities.GetClientPlatformIDForDigitPlatformAPI(), UserAccount.LoginSources.unknown, true );
					}
				}
			}

			// Set on both branches, whether or not stored login data existed.
			_manager.AccountInfo.PushDeviceToken = CrossComs.GetPushDeviceToken();

			_manager.SetBlackboardValue( "process_social_authentication_updated", null, false );

			// Set before returning, so InnerUpdate reports success in the same tick.
			_AccountDetectionDone = true;
		}
		
		protected override BehaviourState InnerUpdate()
		{
			if(Application.platform == RuntimePlatform.WP8Player )
			{
				if ( !_AccountDetectionInProgress )
				{
					if(!_cloudStuffDone)
					{
						_cloudStuffDone = (bool)_manager.GetValueFromBlackboard( "load_cloud_finished", null);
					}

					// Detection starts whenever account detection has not finished yet,
					// because RetrieveAppLoginCredentials marks cloud and social work done itself.
					_AccountDetectionInProgress = !_AccountDetectionDone;
					if( _AccountDetectionInProgress )
					{
						RetrieveAppLoginCredentials();
					}
				}

				//Wait until login has finished.
				if ( !_AccountDetectionDone )
				{
					return BehaviourState.BTN_RUNNING;
				}
				else
				{
					_manager.SetBlackboardValue( "load_account_selected", null, true );
					return BehaviourState.BTN_SUCCESS;
				}
			}

			// Platforms other than WP8 pass straight through without touching account info.
			return BehaviourState.BTN_SUCCESS;
		}
		
		/// <summary>
		/// Clears only the detection flags, so the next WP8 tick repeats detection.
		/// </summary>
		protected override void InnerReset()
		{
			_AccountDetectionInProgress = false;
			_AccountDetectionDone = false;
		}
	}
}
