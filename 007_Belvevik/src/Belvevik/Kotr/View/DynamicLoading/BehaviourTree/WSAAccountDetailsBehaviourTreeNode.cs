/*
 * Detects login credentials on the Windows Store player for ARM, x64 and x86 during loading, and
 * stores them in the manager's account info. Any other platform succeeds immediately. Before each
 * InnerUpdate, the base class refreshes the social-completed and social-success flags from the
 * blackboard. Detection is synchronous, so the first tick after a reset on a WSA player completes
 * it, sets load_account_selected and returns success.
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

	public class WSAAccountDetailsBehaviourTreeNode : WaitForAccountDetailsBehaviourTreeNode
	{
		/// <summary>
		/// Not cleared by InnerReset; after the first detection the load_cloud_finished blackboard
		/// value is no longer read.
		/// </summary>
		private bool _cloudStuffDone;

		public WSAAccountDetailsBehaviourTreeNode( DynamicLoadingNGUIMediator manager, float socialTimeout ) : base( manager, socialTimeout )
		{
		}

		private void RetrieveAppLoginCredentials()
		{
			Logger.LogUi(LogLevel.INFO, "++++++++++++++ WSAAccountDetailsBehaviourTreeNode Do Cloud AccountDetection... ++++++++++++++");

			// This value lasts only until the next tick, when base Update reloads it from
			// load_social_completed.
			_SocialAuthenticateDone = true;
			_cloudStuffDone = true;

			// If the login-data player pref key exists, the credentials already configured are
			// left alone and only logging happens in this branch.
			if ( PlayerPrefs.HasKey( "KotR-pp-HasLoginData" ) ) 
			{
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX WSAAccountDetailsBehaviourTreeNode has playerpref account data XXXXXXXXXXXXXXXXXX");
			}
			else
			{ 

				bool AllSocialFailed = true;

				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX WSAAccountDetailsBehaviourTreeNode _SocialAuthenticateSuccess:" + _SocialAuthenticateSuccess );

				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Social.localUser.authenticated:"+Social.localUser.authenticated );
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX Social.localUser.userName:"+Social.localUser.userName.ToLower() );
				Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX NO localUser socially authenticated XXXXXXXXXXXXXXXXXX");

				// Assigned true unconditionally, so the credential branch runs whenever the
				// login-data key is missing.
				AllSocialFailed = true;

				if ( AllSocialFailed )
				{
					Logger.LogUi(LogLevel.INFO, "XXXXXXXXXXXXXXXXXX WSAAccountDetailsBehaviourTreeNode Creating new account info unique unity ID XXXXXXXXXXXXXXXXXX");

					DynamicLoadingNGUIMediator.AdHocCredentialsItem toUse;
					// Primary ad hoc credentials from the manager are preferred; null means none
					// are saved.
					var tmp = toUse = _manager.GetPrimaryCredentials();

					if(tmp != null)
					{
						// Reuses the saved ad hoc ID and password as the mobile login credentials.
						_manager.AccountInfo.SetGenericCredentialsForMobile( toUse.AdHocID, 0, string.Empty, Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(), toUse.AdHocPassword, Utilities.GetClientPlatformIDForDigitPlatformAPI(), UserAccount.LoginSources.unknown, false );
					}
					else
					{
						// Records that the device unique identifier is the login ID, so a later
						// unlink step can act on it.
						_manager.SetBlackboardValue( "load_old_device_id_used", null, true );
						// The password is derived from the same device identifier through
						// CreateEncriptedPass.
						_manager.AccountInfo.SetGenericCredentialsForMobile( SystemInfo.deviceUniqueIdentifier, 0, string.Empty, Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), Utilities.GetChannelAquisitionPartnerID(), Utilities.CreateEncriptedPass( SystemInfo.deviceUniqueIdentifier ), Utilities.GetClientPlatformIDForDigitPlatformAPI(), UserAccount.LoginSources.unknown, true );
					}
				}
			}

			// Runs after either branch, so the push device token is set even when stored login
			// data was found.
			_manager.AccountInfo.PushDeviceToken = CrossComs.GetPushDeviceToken();
			// Clears process_social_authentication_updated once detection has run.
			_manager.SetBlackboardValue( "process_social_authentication_updated", null, false );
			// Marking detection done here lets the caller return success on this same tick.
			_AccountDetectionDone = true;
		}
		
		protected override BehaviourState InnerUpdate()
		{
			// The three WSA player values share the detection path; every other platform skips to
			// success below.
			if(Application.platform == RuntimePlatform.WSAPlayerARM ||
			   Application.platform == RuntimePlatform.WSAPlayerX64 ||
			   Application.platform == RuntimePlatform.WSAPlayerX86 )
			{
				if ( !_AccountDetectionInProgress )
				{
					if(!_cloudStuffDone)
					{
						_cloudStuffDone = (bool)_manager.GetValueFromBlackboard( "load_cloud_finished", null);
					}
										
					// Detection starts whenever it has not yet completed since the last reset;
					// RetrieveAppLoginCredentials marks cloud and social work done itself.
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
			
			// Non-WSA platforms succeed without reading the blackboard or changing account info.
			return BehaviourState.BTN_SUCCESS;
		}
		
		/// <summary>
		/// Resets only the detection flags, so detection runs again on the next WSA tick; the
		/// social flags are refreshed by base Update anyway.
		/// </summary>
		protected override void InnerReset()
		{
			_AccountDetectionInProgress = false;
			_AccountDetectionDone = false;
		}
	}
}
