/*
 * Signs the player into Google Play Games and matches or links that identity to the game account.
 * TriggerLogin activates the platform once and authenticates. ProcessSocialAuthentication retries
 * unless the user cancelled, fetches a Google token, switches the service to DummyAccount
 * behaviour with Google credentials, and requests a master session. Handlers subscribed in
 * RegisterEvents turn the session, link and instance-account results into popup calls: no
 * conflict, conflict, or error. The DontTryGoogleAuth preference records a cancel and blocks
 * retries.
 */
using Belvevik.Lumberjack;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events;
using Belvevik.Shared.Utility;
using GooglePlayGames;
using UnityEngine;

using AccountsMain = Belvevik.Kotr.Service.AccountsService;

public class IngameSocialSigninPopupMediator : BaseMediator
{
	/// <summary>
	/// Extra Authenticate calls after the first, so a failing login is tried at most three times
	/// before ShowError. The counter is never reset, so it covers every TriggerLogin on this
	/// mediator.
	/// </summary>
	private const int maxRetryAttempts = 2;
	
	private IngameSocialSigninPopup _ui;	
	
	/// <summary>
	/// Once set, later successes read the token with GetRetriedToken instead of requesting a new
	/// one.
	/// </summary>
	private bool _userInteractionRequired;
	private int _socialAuthRetryAttempts;
	/// <summary>
	/// Kept so the USER_NOT_FOUND branch can link the account with the same Google id, token and
	/// source.
	/// </summary>
	private string username;
	private string password;
	private string source;
	
	public IngameSocialSigninPopupMediator(IngameSocialSigninPopup ui)
	{
		_ui = ui;
		RegisterEvents();
	}

	public override void RegisterEvents()
    {
        base.RegisterEvents();
		
		// Removing before adding keeps each handler attached once even if RegisterEvents runs
		// again.
		Accounts.OnMasterSessionExRequestCompleted -= HandleOnMasterSessionExRequestCompleted;
        Accounts.OnMasterSessionExRequestCompleted += HandleOnMasterSessionExRequestCompleted;
		
		Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleOnAddAuthenticationToMasterIdCompleted;
        Accounts.OnAddAuthenticationToMasterIdCompleted += HandleOnAddAuthenticationToMasterIdCompleted;

 		Accounts.OnGetInstanceAccountsRequestCompleted -= HandleGetInstanceAccountsCompleted;
        Accounts.OnGetInstanceAccountsRequestCompleted += HandleGetInstanceAccountsCompleted;
    }
	
	public override void OnDestroy ()
	{
		// Detaches all three handlers and restores LocalAccount behaviour, undoing the
		// DummyAccount switch made after Google sign-in.
		Accounts.OnMasterSessionExRequestCompleted -= HandleOnMasterSessionExRequestCompleted;
		Accounts.OnAddAuthenticationToMasterIdCompleted -= HandleOnAddAuthenticationToMasterIdCompleted;
		Accounts.OnGetInstanceAccountsRequestCompleted -= HandleGetInstanceAccountsCompleted;
		(AccountsService as AccountsMain).SetUpdateBehaviour(AccountsMain.AccountsServiceUpdateBehaviour.LocalAccount);
		base.OnDestroy();
	}
	
	public string GetNewAccountName()
	{
		return (AccountsService as AccountsMain).GetDummyAccount().UserName;
	}
	
	public void TriggerLogin()
	{
		// Clears any stored cancel, so an explicit login request gets its retries again.
		UserPrefs.SetInt( "DontTryGoogleAuth", 0, false );
        UserPrefs.Save();

		// Activation is tracked on the shared singleton, so it happens once per client, not once
		// per mediator.
		if(!ClientSingleton.Instance.GooglePlayActivated)
		{
			PlayGamesPlatform.Activate();
			ClientSingleton.Instance.GooglePlayActivated = true;
		}
		
		if(Social.localUser.authenticated)
		{
			ProcessSocialAuthentication(true);
		}
		else
		{
			Social.localUser.Authenticate(ProcessSocialAuthentication);
		}
	}
	
	private void ProcessSocialAuthentication(bool success)
	{
		// A cancel stores the flag, which makes the retry branch below fall through to ShowError.
		if ((Social.Active as PlayGamesPlatform).DidUserCancelLastSigninAttempt())
		{
			UserPrefs.SetInt("DontTryGoogleAuth", 1, false);
        	UserPrefs.Save();
		}

		// Lerpz is the test account name reported when authentication failed without showing UI
		if(success && Social.localUser.authenticated && !Social.localUser.userName.ToLower().Equals("lerpz"))
		{
			// Make sure we won't just skip UI later.
			UserPrefs.SetInt( "DontTryGoogleAuth", 0, false );
			UserPrefs.Save();

			HandleSocialAuthenticationSuccess();
		} 
		else if (_socialAuthRetryAttempts < maxRetryAttempts && UserPrefs.GetInt("DontTryGoogleAuth", 0, false) != 1)
		{
			// Each retry calls back into this method, so success, retry and error are decided
			// again on every attempt.
			_socialAuthRetryAttempts++;
			Social.localUser.Authenticate(ProcessSocialAuthentication);
		}
		else
		{
			_ui.ShowError();
		} 
	}
	
	private void HandleSocialAuthenticationSuccess()
	{		
		username = Social.localUser.id;
		bool canContinue = false;
		
		source = Belvevik.Kotr.Model.Platform.UserAccount.LoginSources.google_plus.ToString ();
		
		// Continuing needs a non-empty token; an empty one means the fetch failed or needs user
		// interaction.
		password = _userInteractionRequired ? CrossComs.GetRetriedToken () : CrossComs.GetAndroidGooglePlusToken (
			Social.localUser.userName, (Social.Active as GooglePlayGames.PlayGamesPlatform).GetAPIClient (), false);
		
		canContinue = !string.IsNullOrEmpty (password);
		
		if (!canContinue) 
		{	
			if(CrossComs.CheckIfUserInteractionRequired())
			{
				_userInteractionRequired = true;
			}
			
			// In any other empty-token case the method ends silently, leaving a later call to use
			// the retried token.
			if(CrossComs.CheckIfUserInteractionRequired() && CrossComs.CheckIfAuthCodeIntentReturned())
			{
				_ui.ShowError();	// If the user tried to sign in with Google+ and cancelled, treat as error.
			}
		}
		
		if (canContinue) 
		{	
			AccountsMain service = AccountsService as AccountsMain;
			// Requests switch to DummyAccount behaviour until OnDestroy or ResetAccount restore
			// LocalAccount.
			service.SetUpdateBehaviour(AccountsMain.AccountsServiceUpdateBehaviour.DummyAccount);
			
			bool googlePlusVerified = false;
			service.GetDummyAccount().SetGooglePlusCredentials(Social.localUser.id,0, Social.localUser.userName,
															   Utilities.GetChannelAquisitionPartnerName(), Utilities.GetPublishChannelName(), 
															   Utilities.GetChannelAquisitionPartnerID(), password, 
															   Utilities.GetClientPlatformIDForDigitPlatformAPI(), googlePlusVerified);
			
			// The result arrives at HandleOnMasterSessionExRequestCompleted.
			service.CreateMasterSessionEx();
		}
	}

	/// <summary>
	/// Also reached after LinkAccount in the USER_NOT_FOUND branch; success there means the Google
	/// id now belongs to this account.
	/// </summary>
	private void HandleOnAddAuthenticationToMasterIdCompleted(int code, string msg)
	{
		if (code == 200)
		{
			_ui.NotifyNoConflict();
			return;
		}
		_ui.ShowError();
	}
	
	private void HandleOnMasterSessionExRequestCompleted(int code, string msg)
	{
		AccountsMain accountsService = AccountsService as AccountsMain;
		
		if (code == 200)
		{			
			// A matching MasterId means the Google identity already belongs to this player. A
			// different one leads to fetching that master id's instance accounts, which ends in a
			// conflict.
			if( accountsService.GetUserAccount().MasterId == accountsService.GetDummyAccount().MasterId )
			{
				_ui.NotifyNoConflict();
			}
			else
			{
				accountsService.GetInstanceAccountsFromMasterId();
			}
		}
		else if (code == (int)ServerErrorEnums.Platform.USER_NOT_FOUND)
		{
			// USER_NOT_FOUND means no account holds this Google id yet, so it is linked to
			// the current one.
			accountsService.LinkAccount( username, password, source, null);
		}
		else
		{
			_ui.ShowError();
		}
	}
	
	/// <summary>
	/// Any successful fetch is reported as a conflict; the fetched accounts are not inspected here.
	/// </summary>
	private void HandleGetInstanceAccountsCompleted(int code, string msg)
	{
		if (code != 200)
		{
			_ui.ShowError();			
			return;
		}
		_ui.NotifyConflict();
	}
	
	/// <summary>
	/// Clears local account data and returns updates to LocalAccount behaviour.
	/// </summary>
	public void ResetAccount()
	{
		(AccountsService as AccountsMain).GetUserAccount().ResetAccountData();
		(AccountsService as AccountsMain).SetUpdateBehaviour(AccountsMain.AccountsServiceUpdateBehaviour.LocalAccount);
	}
}
