/*
 * Signs the player into Google Play Games, then uses the resulting token to find or link a master
 * account, and reports each outcome to the link-account screen. The constructor registers
 * account-event handlers, clears the persisted "DontTryGoogleAuth" flag and resets the dummy
 * account. The first PeriodicUpdate then activates the platform and either authenticates, or, if a
 * user is already signed in, first sets up a device master session. After a token is fetched it is
 * stored as Google credentials on the dummy account and a master session is requested. The
 * completion handlers branch on _settingUpDeviceAccount and the result code to fetch instance
 * accounts, remove an ad-hoc login method or set the screen state.
 */
using System;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using static Belvevik.Kotr.Events.Startup;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Belvevik.Kotr.View.DynamicLoading.Mediators
{
    public class LoginLinkAccountWithSocialScreenMediator : BaseMediator
    {
        #region Constants

        /// <summary>
        /// Extra Authenticate calls allowed after the first failure, so a failing sign-in is tried
        /// at most three times unless the cancel flag stops it earlier.
        /// </summary>
        private const int MAX_RETRY_ATTEMPTS = 2;

        #endregion
        #region Member Fields

        private LoginLinkAccountWithSocialScreen _ui;

        /// <summary>
        /// Set when the token call reports that the user must act on an auth-code intent;
        /// PeriodicUpdate then polls for that intent and fetches the retried token.
        /// </summary>
        private bool _userInteractionRequired;

        private int _socialAuthRetryAttempts;

        /// <summary>
        /// Filled by HandleSocialAuthenticationSuccess with the social id, token and login source,
        /// and handed to LinkAccount by TriggerLinkAccount, so they are null until a sign-in has
        /// reached that method.
        /// </summary>
        private string username;
        private string password;
        private string source;

        /// <summary>
        /// True while the already-signed-in path builds a session for the local device account;
        /// both completion handlers read it to pick their device branch, and it is cleared once
        /// instance accounts arrive.
        /// </summary>
        private bool _settingUpDeviceAccount;

        /// <summary>
        /// Makes SocialStartup run once, on the first PeriodicUpdate rather than in the
        /// constructor.
        /// </summary>
        private bool _startupDone;

        #endregion
        #region Constructor
        public LoginLinkAccountWithSocialScreenMediator(LoginLinkAccountWithSocialScreen ui)
        {
            _ui = ui;
            // Handlers are attached before any request is sent, so no completion event is missed.
            RegisterEvents();
            // Reset don't try auth on link 
            PlayerPrefs.SetInt("DontTryGoogleAuth", 0);
            // Clearing the flag lets this screen use its full retry budget even if an earlier
            // sign-in was cancelled.
            PlayerPrefs.Save();
            ((AccountsService)AccountsService).GetDummyAccount().ResetAccountData();
        }

        #endregion
        #region Override BaseMediator

        /// <summary>
        /// Unsubscribing before subscribing keeps each handler attached once, even if
        /// RegisterEvents runs more than once.
        /// </summary>
        public override void RegisterEvents()
        {
            base.RegisterEvents();
            Belvevik.Kotr.Events.Accounts.OnMasterSessionExRequestCompleted -= HandleOnMasterSessionExRequestCompleted;
            Belvevik.Kotr.Events.Accounts.OnMasterSessionExRequestCompleted += HandleOnMasterSessionExRequestCompleted;
            
            Belvevik.Kotr.Events.Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleOnAddAuthenticationToMasterIdCompleted;
            Belvevik.Kotr.Events.Accounts.OnAddAuthenticationToMasterIdCompleted += HandleOnAddAuthenticationToMasterIdCompleted;
            
            Events.Accounts.OnGetInstanceAccountsRequestCompleted -= HandleGetInstanceAccountsCompleted;
            Events.Accounts.OnGetInstanceAccountsRequestCompleted += HandleGetInstanceAccountsCompleted;
            
            Events.Accounts.OnRemoveAuthenticationMethodCompleted -= HandleRemoveAuthenticationMethodResponse;
            Events.Accounts.OnRemoveAuthenticationMethodCompleted += HandleRemoveAuthenticationMethodResponse;
        }

        public override void OnDestroy()
        {
            Belvevik.Kotr.Events.Accounts.OnMasterSessionExRequestCompleted -= HandleOnMasterSessionExRequestCompleted;
            Belvevik.Kotr.Events.Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleOnAddAuthenticationToMasterIdCompleted;
            Events.Accounts.OnGetInstanceAccountsRequestCompleted -= HandleGetInstanceAccountsCompleted;
            Events.Accounts.OnRemoveAuthenticationMethodCompleted -= HandleRemoveAuthenticationMethodResponse;
            ((AccountsService)AccountsService).SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);
            base.OnDestroy();
        }
        
        private void SocialStartup()
        {
            // The activation state lives on the shared ClientSingleton, so
            // PlayGamesPlatform.Activate runs once per client across screens.
            if (!ClientSingleton.Instance.GooglePlayActivated)
            {
                PlayGamesPlatform.Activate();
                ClientSingleton.Instance.GooglePlayActivated = true;
            }

            // check for already authenticated (bypass start up login here on other scenes)
            if (Social.localUser.authenticated)
            {
                // Set before CreateMasterSessionEx so its completion is routed to the
                // device-account branch.
                _settingUpDeviceAccount = true;
                ((AccountsService)AccountsService).SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);
                ((AccountsService)AccountsService).CreateMasterSessionEx();
            }
            else
            {
                Social.localUser.Authenticate(ProcessSocialAuthentication);
            }
        }

        public override void PeriodicUpdate()
        {
            if (!_startupDone)
            {
                _startupDone = true;
                SocialStartup();
            }
            
            // handle user interactions
            if (_userInteractionRequired && CrossComs.CheckIfAuthCodeIntentReturned())
            {
                HandleSocialAuthenticationSuccess();
            }
        }

        #endregion
        #region Handle Social
        /// <summary>
        /// Authenticate callback, also called directly with true after device setup, when it
        /// rechecks Social.localUser.authenticated. A cancel stores 1 in the flag, which blocks the
        /// retry below, so the screen closes. Retry trace: the first failure moves attempts from 0
        /// to 1 and retries, the second from 1 to 2 and retries, and the third finds 2, which is
        /// not below 2, so it closes.
        /// </summary>
        private void ProcessSocialAuthentication(bool success)
        {
            // user cancel interactions
            if (((PlayGamesPlatform) Social.Active).DidUserCancelLastSigninAttempt())
            {
                // don't constantly show user the sign in window, just exit out
                PlayerPrefs.SetInt("DontTryGoogleAuth", 1);
                PlayerPrefs.Save();
            }
            
            // Success needs the callback result, an authenticated local user, and a user name that
            // does not equal that literal in any case.
            if (success && Social.localUser.authenticated && !Social.localUser.userName.ToLower().Equals("lerpz"))
            {
                // reset don't try auth if we're authed
                PlayerPrefs.SetInt("DontTryGoogleAuth", 0);
                PlayerPrefs.Save();
                HandleSocialAuthenticationSuccess();
            }
            else
            {
                if (_socialAuthRetryAttempts < MAX_RETRY_ATTEMPTS &&
                    PlayerPrefs.GetInt("DontTryGoogleAuth", 0) != 1)
                {
                    _socialAuthRetryAttempts++;
                    Social.localUser.Authenticate(ProcessSocialAuthentication);
                }
                else
                {
                    _ui.Close();
                }
            }
        }

        /// <summary>
        /// Takes the retried token if user interaction was needed, otherwise requests a fresh one
        /// with the player name and API client; an empty or null token counts as failure.
        /// </summary>
        private void HandleSocialAuthenticationSuccess()
        {
            username = Social.localUser.id;
            bool success = false;
            source = UserAccount.LoginSources.google_plus.ToString();
            password = _userInteractionRequired ? CrossComs.GetRetriedToken() : CrossComs.GetAndroidGooglePlusToken(Social.localUser.userName, ((PlayGamesPlatform) Social.Active).GetAPIClient(), false);
            success = !string.IsNullOrEmpty(password);
            if (!success)
            {
                // we failed to get back a token, handle interaction from cross coms
                if (CrossComs.CheckIfUserInteractionRequired())
                {
                    _userInteractionRequired = true;
                }
                // With interaction required but no intent back yet, nothing happens and
                // PeriodicUpdate waits; if the intent has returned and there is still no token,
                // the screen closes.
                if (CrossComs.CheckIfUserInteractionRequired() && CrossComs.CheckIfAuthCodeIntentReturned())
                {
                    _ui.Close();
                }
            }
            else
            {
                var accountsService = (AccountsService)AccountsService;
                // DummyAccount behaviour makes the session request below act on the dummy account;
                // OnDestroy restores LocalAccount.
                accountsService.SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.DummyAccount);
                
                // True when the screen has no credentials item for this social id; passed as the
                // last argument below.
                bool credentialsForSocialIdExist = _ui.GetCredentialsItemFromSocialId(Social.localUser.id) == null;
                accountsService.GetDummyAccount().SetGooglePlusCredentials(
                    Social.localUser.id, 
                    0, 
                    Social.localUser.userName, 
                    Utilities.GetChannelAquisitionPartnerName(), 
                    Utilities.GetPublishChannelName(), 
                    Utilities.GetChannelAquisitionPartnerID(), 
                    password, 
                    Utilities.GetClientPlatformIDForDigitPlatformAPI(),
                    credentialsForSocialIdExist);
                
                // Its result arrives in HandleOnMasterSessionExRequestCompleted, on the social
                // branch unless _settingUpDeviceAccount is set.
                accountsService.CreateMasterSessionEx();
            }
        }

        /// <summary>
        /// 200 marks the link finished on the screen; any other code is shown as a link failure
        /// with its message.
        /// </summary>
        private void HandleOnAddAuthenticationToMasterIdCompleted(int code, string msg)
        {
            if (code == 200)
            {
                _ui.LinkAccountCompleted();
            }
            else
            {
                _ui.NotifyError(code, msg, DownloadIssueType.link_account_failed);
            }
        }

        /// <summary>
        /// Device branch: 200 fetches instance accounts, code 12 moves the dummy account to the
        /// live account and closes, anything else is an error. Social branch: 200 compares the
        /// MasterId of the live user account and the dummy account; code 12 shows the
        /// UNLINKED_ACCOUNT state with both user names.
        /// </summary>
        private void HandleOnMasterSessionExRequestCompleted(int code, string msg)
        {
            if (_settingUpDeviceAccount)
            {
                if (code == 200)
                {
                    ((AccountsService)AccountsService).GetInstanceAccountsFromMasterId();
                }
                else if (code == 12)
                {
                    ((AccountsService)AccountsService).MoveDummyAccountToLiveAccount();
                    _ui.Close();
                }
                else
                {
                    _ui.NotifyError(code, msg, DownloadIssueType.get_device_master_session_failed);
                }
            }
            else
            {
                var aService = (AccountsService) AccountsService;
                if (code == 200)
                {
                    // Equal MasterIds: the social id is added to the primary credentials and the
                    // "android" method is removed from the dummy's ad-hoc id, answered in
                    // HandleRemoveAuthenticationMethodResponse. Different MasterIds lead to the
                    // instance-account fetch and the PRELINKED_ACCOUNT state.
                    if (aService.GetUserAccount().MasterId == aService.GetDummyAccount().MasterId)
                    {
                        _ui.AddSocialCredentialsToPrimary(Social.localUser.id);
                        const string id = "android";
                        // remove id from dummy account
                        aService.RemoveAuthenticationMethod(id,aService.GetDummyAccount().AdHocId);
                    }
                    else
                    {
                        // store ad hoc credentials as non-default if they exist
                        if (!string.IsNullOrEmpty(aService.GetDummyAccount().AdHocId))
                        {
                            _ui.StoreAdHocCredentialsAsNonDefault(Social.localUser.id,  aService.GetDummyAccount().AdHocId, aService.GetDummyAccount().AdHocPassword);
                        }

                        aService.GetInstanceAccountsFromMasterId();
                    }
                    
                }
                else if (code == 12)
                {
                    _ui.SetState(LoginLinkAccountWithSocialScreen.State.UNLINKED_ACCOUNT, aService.GetUserAccount().UserName, aService.GetDummyAccount().UserName);
                }
                else
                {
                    _ui.NotifyError(code, msg, DownloadIssueType.get_social_master_session_failed);
                }
            }
        }

        /// <summary>
        /// The device branch clears the flag first, so the rerun of ProcessSocialAuthentication and
        /// its later session request take the social branches.
        /// </summary>
        private void HandleGetInstanceAccountsCompleted(int code, string msg)
        {
            if (_settingUpDeviceAccount)
            {
                if (code == 200)
                {
                    _settingUpDeviceAccount = false;
                    // now process social authentication like normal
                    ProcessSocialAuthentication(true);
                }
                else
                {
                    _ui.NotifyError(code, msg, DownloadIssueType.get_device_instance_account_failed);
                }
            }
            else
            {
                if (code == 200)
                {
                    var aService = (AccountsService) AccountsService;
                    _ui.SetState(LoginLinkAccountWithSocialScreen.State.PRELINKED_ACCOUNT, aService.GetUserAccount().UserName, aService.GetDummyAccount().UserName);
                }
                else
                {
                    _ui.NotifyError(code, msg, DownloadIssueType.get_social_instance_account_failed);
                }
            }
        }

        /// <summary>
        /// Completes the equal-MasterId path: 200 continues with the device account, any other code
        /// is shown as an unlink failure.
        /// </summary>
        private void HandleRemoveAuthenticationMethodResponse(int code, string msg)
        {
            if (code == 200)
            { 
                _ui.ContinueDeviceAccount(false);
            }
            else
            {
                _ui.NotifyError(code, msg, DownloadIssueType.unlink_adhoc_id_failed);
            }
        }
        
        public void SignOutOfGoogle()
        {
            ((PlayGamesPlatform) Social.Active).SignOut();
        }

        /// <summary>
        /// The fourth argument is null here; the email flow passes a language code in that place.
        /// </summary>
        private void LinkAccount(string username, string password, string source)
        {
            ((AccountsService)AccountsService).LinkAccount(username, password, source, null);
        }

        /// <summary>
        /// Links with the values captured by the last HandleSocialAuthenticationSuccess.
        /// </summary>
        public void TriggerLinkAccount()
        {
            LinkAccount(username, password, source);
        }

        public void ResetDummyAccount()
        {
            ((AccountsService)AccountsService).GetDummyAccount().ResetAccountData();
        }
        
        public void MoveDummyAccountToLiveAccount()
        {
            ((AccountsService)AccountsService).MoveDummyAccountToLiveAccount();
        }
        
        public void MoveLiveAccountToDummyAccount()
        {
            ((AccountsService)AccountsService).MoveLiveAccountToDummyAccount();
        }
        
        #endregion
    }
}
