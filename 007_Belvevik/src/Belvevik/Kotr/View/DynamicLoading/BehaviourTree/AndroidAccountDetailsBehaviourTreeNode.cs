/*
 * Detects the player's login credentials on Android as a step in the loading behaviour tree. Once
 * the base class reports that social authentication is done, RetrieveAppLoginCredentials tries to
 * get a Google token for the signed-in Play Games user and stores Google Plus credentials on the
 * manager's account info. If the token needs user interaction, InnerUpdate keeps the node running
 * and calls again once the auth-code intent has come back. If authentication itself failed, the
 * node starts one more sign-in through ProcessSocialAuthentication. When neither path works it
 * falls back to stored ad-hoc credentials or to the device identifier. Every other platform passes
 * straight through.
 */
using System;
using UnityEngine;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility.BehaviourTree;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events;
using Belvevik.Server.Events;
using Belvevik.Server.Api;
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Lumberjack;
using static Belvevik.Kotr.Events.Accounts;
using static Belvevik.Kotr.Model.Platform.UserAccount;
using Belvevik.Shared.Utility;

using GooglePlayGames;
using UnityEngine.SocialPlatforms;

namespace Belvevik.Kotr.View.DynamicLoading.BehaviourTree
{
    public class AndroidAccountDetailsBehaviourTreeNode : WaitForAccountDetailsBehaviourTreeNode
    {
        /// <summary>
        /// Set when a token fetch came back empty and asked for user interaction. It switches the
        /// next fetch to CrossComs.GetRetriedToken and lets InnerUpdate poll for the returned
        /// auth-code intent.
        /// </summary>
        private bool _userInteractionRequired = false;
        /// <summary>
        /// Allows only one extra Social.localUser.Authenticate call per reset. InnerReset clears
        /// it.
        /// </summary>
        private bool _retryAttempted = false;
        /// <summary>
        /// Holds the last token obtained, so it can be passed to
        /// CrossComs.ClearAndroidGooglePlusToken when the blackboard asks for a clear.
        /// </summary>
        private string _storedToken = string.Empty;
        
        public AndroidAccountDetailsBehaviourTreeNode(DynamicLoadingNGUIMediator manager, float socialTimeout)
            : base(manager, socialTimeout)
        {
        }

        /// <summary>
        /// Ends in one of three ways: Google credentials are set and detection is done, detection
        /// stays open for a retry or an interaction, or fallback credentials are set and detection
        /// is done.
        /// </summary>
        private void RetrieveAppLoginCredentials()
        {
            //Always retrieve the login setup on the client for the first time
            if(!PlayerPrefs.HasKey("KotR-pp-HasLoginData"))
            {
                // When the login-data key already exists, the method returns without touching any
                // field or blackboard value.
                bool failed = false;
                // The blackboard entry is cast to bool. When it is true, the stored token is
                // released before a new one is requested, and load_google_token_cleared records
                // that this happened.
                if((bool)_manager.GetValueFromBlackboard("load_clear_google_token", null))
                {
                    _manager.SetBlackboardValue("load_google_token_cleared", true);
                    CrossComs.ClearAndroidGooglePlusToken(_storedToken);
                    _storedToken = string.Empty;
                }

                // Both the base class's recorded result and the live Social state must say
                // authenticated; otherwise the retry or fallback branch below runs.
                if (_SocialAuthenticateSuccess == true && Social.localUser.authenticated == true)
                {
                    // A user whose lower-cased name equals this fixed value goes straight to the
                    // fallback credentials.
                    if (!Social.localUser.userName.ToLower().Equals("lerpz"))
                    {
                        string googleToken = Utilities.CreateEncriptedPass(Social.localUser.id);
                        // The first pass fetches the token silently through the Play Games API
                        // client. After user interaction has been flagged, the token comes from
                        // CrossComs.GetRetriedToken instead.
                        if (_userInteractionRequired == false)
                        {
                            googleToken = CrossComs.GetAndroidGooglePlusToken(Social.localUser.userName, ((PlayGamesPlatform)Social.Active).GetAPIClient(), false);
                        }
                        else
                        {
                            googleToken = CrossComs.GetRetriedToken();
                        }

                        // Worked case: the first pass returns empty and interaction is required,
                        // so _userInteractionRequired is set and failed stays false, which leaves
                        // detection open. Once the intent is back, InnerUpdate calls again. If
                        // that retry is also empty, the check below sees interaction still
                        // required with the intent returned, and sets failed.
                        if (string.IsNullOrEmpty(googleToken))
                        {
                            if (CrossComs.CheckIfUserInteractionRequired() == true)
                            {
                                _userInteractionRequired = true;
                            }
                            else
                            {
                                failed = true;
                            }

                            if (CrossComs.CheckIfUserInteractionRequired() == true && CrossComs.CheckIfAuthCodeIntentReturned() == true)
                            {
                                failed = true;
                            }
                        }
                        else
                        {
                            _storedToken = googleToken;

                            // The last argument tells SetGooglePlusCredentials whether this social
                            // id has no stored credentials item yet.
                            bool isNewCredentialsItem = (_manager.GetCredentialsItemFromSocialId(Social.localUser.id) == null);
                            _manager.AccountInfo.SetGooglePlusCredentials(
                                Social.localUser.id,
                                0,
                                Social.localUser.userName,
                                Utilities.GetChannelAquisitionPartnerName(),
                                Utilities.GetPublishChannelName(),
                                Utilities.GetChannelAquisitionPartnerID(),
                                googleToken,
                                Utilities.GetClientPlatformIDForDigitPlatformAPI(),
                                isNewCredentialsItem);
                            _manager.AccountInfo.PushDeviceToken = CrossComs.GetPushDeviceToken();
                            // Marks detection finished, so InnerUpdate returns success on its next
                            // tick.
                            _AccountDetectionDone = true;
                        }
                    }
                    else
                    {
                        failed = true;
                    }
                }
                else if (_retryAttempted == false  && PlayerPrefs.GetInt("DontTryGoogleAuth", 0) != 1)
                {
                    _retryAttempted = true;
                    // Resets the social flags; ProcessSocialAuthentication writes them again from
                    // the callback.
                    _manager.SetBlackboardValue("load_social_successful", false);
                    _manager.SetBlackboardValue("load_social_completed", false);

                    // Clearing this lets InnerUpdate call this method again on a later tick where
                    // _SocialAuthenticateDone is true.
                    _AccountDetectionInProgress = false;
                    failed = false;

                    Social.localUser.Authenticate(ProcessSocialAuthentication);
                }
                else
                {
                    failed = true;
                }

                if(failed)
                {
                    // Grab PrimaryCredentials if not null if the device decides to not authenticate
                    // _retryAttempted is used to not allow a second call to Authenticate.
                    DynamicLoadingNGUIMediator.AdHocCredentialsItem adHocCredentialsItem = _manager.GetPrimaryCredentials();
                    // Fallback order: the stored primary ad-hoc credentials first, then an
                    // identity built from the device's unique identifier, with
                    // load_old_device_id_used recording that the second was used.
                    if (adHocCredentialsItem != null)
                    {
                        _manager.AccountInfo.SetGenericCredentialsForMobile(
                            adHocCredentialsItem.AdHocID,
                            0,
                            string.Empty,
                            Utilities.GetChannelAquisitionPartnerName(),
                            Utilities.GetPublishChannelName(),
                            Utilities.GetChannelAquisitionPartnerID(),
                            adHocCredentialsItem.AdHocPassword,
                            Utilities.GetClientPlatformIDForDigitPlatformAPI(),
                            LoginSources.unknown,
                            false
                        );
                    }
                    else
                    {
                        _manager.SetBlackboardValue("load_old_device_id_used", true);
                        _manager.AccountInfo.SetGenericCredentialsForMobile(
                            SystemInfo.deviceUniqueIdentifier,
                            0,
                            string.Empty,
                            Utilities.GetChannelAquisitionPartnerName(),
                            Utilities.GetPublishChannelName(),
                            Utilities.GetChannelAquisitionPartnerID(),
                            Utilities.CreateEncriptedPass(SystemInfo.deviceUniqueIdentifier),
                            Utilities.GetClientPlatformIDForDigitPlatformAPI(),
                            LoginSources.unknown,
                            true
                        );
                    }
                    
                    _manager.AccountInfo.PushDeviceToken = CrossComs.GetPushDeviceToken();
                    _manager.SetBlackboardValue("process_social_authentication_updated", false);
                    _AccountDetectionDone = true;
                }
            }
        }

        /// <summary>
        /// Callback for the retry started in RetrieveAppLoginCredentials. A cancelled sign-in
        /// stores DontTryGoogleAuth as 1 and a success stores it as 0. Either way
        /// load_social_completed becomes true and load_social_successful carries the outcome.
        /// </summary>
        public void ProcessSocialAuthentication(bool success)
        {
            if(((PlayGamesPlatform)Social.Active).DidUserCancelLastSigninAttempt())
            {
                PlayerPrefs.SetInt("DontTryGoogleAuth", 1);
                PlayerPrefs.Save();
            }

            if (success == true && Social.localUser.authenticated == true)
            {
                PlayerPrefs.SetInt("DontTryGoogleAuth", 0);
                PlayerPrefs.Save();
                _manager.SetBlackboardValue("load_social_successful", success);
                _manager.SetBlackboardValue("load_social_completed", true);
            }
            else
            {
                _manager.SetBlackboardValue("load_social_successful", false);
                _manager.SetBlackboardValue("load_social_completed", true);
            }
        }

        /// <summary>
        /// On Android, detection starts on the first tick where _SocialAuthenticateDone is true.
        /// The node stays running until _AccountDetectionDone is set, then records
        /// load_account_selected.
        /// </summary>
        protected override BehaviourState InnerUpdate()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (_AccountDetectionInProgress == false)
                {
                    _AccountDetectionInProgress = _SocialAuthenticateDone;
                    if (_AccountDetectionInProgress == true)
                    {
                        RetrieveAppLoginCredentials();
                    }
                }

                if (_AccountDetectionDone == false)
                {
                    //1: if we couldn't transparently get the token, and the auth key is required, but it has been returned
                    //something is different.
                    if (_userInteractionRequired == true && CrossComs.CheckIfAuthCodeIntentReturned() == true)
                    {
                        Belvevik.Lumberjack.Logger.LogUi(LogLevel.DEBUG, string.Format("Retrying google auth now we should have key back"));
                        RetrieveAppLoginCredentials();
                    }
                    return BehaviourState.BTN_RUNNING;
                }
                else
                {
                    _manager.SetBlackboardValue("load_account_selected", true);
                    return BehaviourState.BTN_SUCCESS;
                }
            }
            return BehaviourState.BTN_SUCCESS;
        }

        /// <summary>
        /// _userInteractionRequired and _storedToken survive a reset, so a later run can still
        /// clear the old token through load_clear_google_token.
        /// </summary>
        protected override void InnerReset()
        {
            _AccountDetectionInProgress = false;
            _AccountDetectionDone = false;
            _retryAttempted = false;
        }
    }
}
