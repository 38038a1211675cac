/*
 * Signs the player into Google Play Games as soon as the screen is built and uses the token to
 * check whether the Google login already has a master account. The constructor registers handlers,
 * activates the platform once per client and authenticates, or goes straight on if a user is
 * already signed in. A fetched token is stored as Google credentials on the dummy account and a
 * master session is requested. Its completion closes the screen, starts a new game, or stores
 * ad-hoc credentials and fetches instance accounts so the player can continue an existing account.
 */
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
    public class LoginSignIntoGooglePlayScreenMediator : BaseMediator
    {
        #region Constants

        /// <summary>
        /// Extra Authenticate calls after the first failure, giving at most three attempts unless a
        /// cancel sets the flag.
        /// </summary>
        private const int MAX_RETRY_ATTEMPTS = 2;

        #endregion
        #region Member Fields

        private LoginSignIntoGooglePlayScreen _ui;

        /// <summary>
        /// Set when the token call needs user action; PeriodicUpdate waits for the auth-code
        /// intent, then retries.
        /// </summary>
        private bool _userInteractionRequired;

        /// <summary>
        /// Counts the retries made by ProcessSocialAuthentication; it is never reset, so the budget
        /// covers the mediator's whole life.
        /// </summary>
        private int _socialAuthRetryAttempts;

        #endregion
        #region Constructor
        public LoginSignIntoGooglePlayScreenMediator(LoginSignIntoGooglePlayScreen ui)
        {
            _ui = ui;
            // Registered before authentication starts, because the already-signed-in path can
            // reach CreateMasterSessionEx inside this constructor.
            RegisterEvents();
            if (!ClientSingleton.Instance.GooglePlayActivated)
            {
                PlayGamesPlatform.Activate();
                ClientSingleton.Instance.GooglePlayActivated = true;
            }

            // check for already authenticated (bypass start up login here on other scenes)
            if (Social.localUser.authenticated)
            {
                // Skips the sign-in dialog and goes on to fetch a token for the current user.
                ProcessSocialAuthentication(true);
            }
            else
            {
                Social.localUser.Authenticate(ProcessSocialAuthentication);
            }
        }

        #endregion
        #region Override BaseMediator

        public override void RegisterEvents()
        {
            base.RegisterEvents();
            Belvevik.Kotr.Events.Accounts.OnMasterSessionExRequestCompleted -= HandleOnMasterSessionExRequestCompleted;
            Belvevik.Kotr.Events.Accounts.OnMasterSessionExRequestCompleted += HandleOnMasterSessionExRequestCompleted;
            Events.Accounts.OnGetInstanceAccountsRequestCompleted -= HandleGetInstanceAccountsCompleted;
            Events.Accounts.OnGetInstanceAccountsRequestCompleted += HandleGetInstanceAccountsCompleted;
        }

        public override void OnDestroy()
        {
            Belvevik.Kotr.Events.Accounts.OnMasterSessionExRequestCompleted -= HandleOnMasterSessionExRequestCompleted;
            Events.Accounts.OnGetInstanceAccountsRequestCompleted -= HandleGetInstanceAccountsCompleted;
            ((AccountsService)AccountsService).SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);
            base.OnDestroy();
        }

        /// <summary>
        /// Runs the retried token fetch once the intent returns, then clears the flag so later
        /// updates do not repeat it.
        /// </summary>
        public override void PeriodicUpdate()
        {
            // handle user interactions
            if (_userInteractionRequired && CrossComs.CheckIfAuthCodeIntentReturned())
            {
                HandleSocialAuthenticationSuccess();
                _userInteractionRequired = false;
            }
        }

        #endregion
        #region Handle Social
        /// <summary>
        /// A cancelled sign-in stores 1 in "DontTryGoogleAuth", which stops further retries below
        /// and closes the screen. Otherwise, with attempts at 0, 1 and then 2, the first two
        /// failures retry and the third closes.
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
            
            // Needs the callback result, an authenticated user, and a user name not equal to that
            // literal in any case.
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
        /// Uses the retried token after user interaction, or else requests one; an empty or null
        /// token is a failure.
        /// </summary>
        private void HandleSocialAuthenticationSuccess()
        {
            bool success = false;
            string tok = _userInteractionRequired ? CrossComs.GetRetriedToken() : CrossComs.GetAndroidGooglePlusToken(Social.localUser.userName, ((PlayGamesPlatform) Social.Active).GetAPIClient(), false);
            success = !string.IsNullOrEmpty(tok);
            if (!success)
            {
                // we failed to get back a token, handle interaction from cross coms
                if (CrossComs.CheckIfUserInteractionRequired())
                {
                    _userInteractionRequired = true;
                }
                // If the intent has returned and there is still no token, the screen closes;
                // otherwise PeriodicUpdate keeps waiting.
                if (CrossComs.CheckIfUserInteractionRequired() && CrossComs.CheckIfAuthCodeIntentReturned())
                {
                    _ui.Close();
                }
            }
            else
            {
                var accountsService = (AccountsService)AccountsService;
                // Makes the session request work on the dummy account; OnDestroy sets LocalAccount
                // again.
                accountsService.SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.DummyAccount);
                
                // True when the screen holds no credentials item for this social id.
                bool credentialsForSocialIdExist = _ui.GetCredentialsItemFromSocialId(Social.localUser.id) == null;
                accountsService.GetDummyAccount().SetGooglePlusCredentials(
                    Social.localUser.id,
                    0,
                    Social.localUser.userName,
                    Utilities.GetChannelAquisitionPartnerName(), 
                    Utilities.GetPublishChannelName(), 
                    Utilities.GetChannelAquisitionPartnerID(), 
                    tok,
                    Utilities.GetClientPlatformIDForDigitPlatformAPI(),
                    credentialsForSocialIdExist);
                
                accountsService.CreateMasterSessionEx();
            }
        }

        /// <summary>
        /// With 200, equal MasterIds on the live and dummy accounts close the screen; different
        /// ones store the dummy's ad-hoc credentials, if it has an ad-hoc id, and fetch instance
        /// accounts. Code 12 starts a new game; other codes are shown as errors.
        /// </summary>
        private void HandleOnMasterSessionExRequestCompleted(int code, string msg)
        {
            var aService = (AccountsService) AccountsService;
            if (code == 200)
            {
                if (aService.GetUserAccount().MasterId == aService.GetDummyAccount().MasterId)
                {
                    _ui.Close();
                }
                else
                {
                    // store ad hoc credentials as non-default if they exist
                    if (!string.IsNullOrEmpty(aService.GetDummyAccount().AdHocId))
                    {
                        _ui.StoreAdHocCredentialsAsNonDefault(Social.localUser.id, aService.GetDummyAccount().AdHocId, aService.GetDummyAccount().AdHocPassword);
                    }
                    
                    aService.GetInstanceAccountsFromMasterId();
                }
                
            }
            else if (code == 12)
            {
                _ui.StartNewGame();
            }
            else
            {
                _ui.NotifyError(code, msg, DownloadIssueType.get_social_master_session_failed);
            }
        }

        /// <summary>
        /// Continues the existing account on 200; any other code is shown as an instance-account
        /// failure.
        /// </summary>
        private void HandleGetInstanceAccountsCompleted(int code, string msg)
        {
            if (code == 200)
            {
                _ui.ContinueExistingAccount();
            }
            else
            {
                _ui.NotifyError(code, msg, DownloadIssueType.get_social_instance_account_failed);
            }
        }
        
        public void ResetDummyAccount()
        {
            ((AccountsService)AccountsService).GetDummyAccount().ResetAccountData();
        }
        
        public void MoveDummyAccountToLiveAccount()
        {
            ((AccountsService)AccountsService).MoveDummyAccountToLiveAccount();
        }
        
        #endregion
    }
}
