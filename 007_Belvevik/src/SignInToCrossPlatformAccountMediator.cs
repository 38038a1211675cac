/*
 * Runs the account requests behind the sign-in panel, for either email and password or Google Play
 * Games. Both paths load credentials into the AccountsService dummy account under DummyAccount
 * update behaviour and then start CreateMasterSessionEx. The chain then goes master session,
 * instance accounts, authentication methods; each handler detaches itself and attaches the next
 * handler before starting its request. Along the way, ad hoc credentials returned by the server
 * are stored or made default in the DynamicLoadingNGUIMediator and saved to PlayerPrefs. Known
 * error codes go back to the view as recoverable errors, and anything else ends the flow through
 * NotifySigninError.
 */
using System;
using Belvevik.Kotr.Events;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Belvevik.Kotr.View.Mediators;

public class SignInToCrossPlatformAccountMediator : BaseMediator
{
	/// <summary>
	/// Extra Authenticate calls allowed after the first one fails. _socialAuthRetryAttempts is not
	/// reset in this class, so the two retries are shared by every Google attempt made through one
	/// mediator.
	/// </summary>
	const int MAX_RETRY_ATTEMPTS = 2;
	private SignInToCrossPlatformAccount _ui;
	private DynamicLoadingNGUIMediator _manager;
	/// <summary>
	/// Set once a token fetch reports that user interaction is needed; later fetches then use
	/// CrossComs.GetRetriedToken instead of asking for a fresh Google Plus token.
	/// </summary>
	private bool _userInteractionRequired;
	private int _socialAuthRetryAttempts;
	public SignInToCrossPlatformAccountMediator( SignInToCrossPlatformAccount ui, DynamicLoadingNGUIMediator manager )
	{
		_ui = ui;
		_manager = manager;
	}
	
	/// <summary>
	/// Activates Play Games once per client, tracked by the GooglePlayActivated flag on
	/// ClientSingleton.
	/// </summary>
	public void SignIntoGoogleAccount()
	{
		if( Belvevik.Kotr.Services.ClientSingleton.Instance.GooglePlayActivated == false )
		{
			GooglePlayGames.PlayGamesPlatform.Activate();
			Belvevik.Kotr.Services.ClientSingleton.Instance.GooglePlayActivated = true;
		}
		
		// A user who is already authenticated skips the platform prompt and goes straight to token
		// handling.
		if( Social.localUser.authenticated )
		{
			ProcessSocialAuthentication( true );
		}
		else
		{
			// Clears any cancel recorded earlier, so this explicit attempt can use the automatic
			// retries again.
			PlayerPrefs.SetInt( "DontTryGoogleAuth", 0 );
			PlayerPrefs.Save ();
			Social.localUser.Authenticate(ProcessSocialAuthentication);
		}
	}
	
	/// <summary>
	/// Callback for every Authenticate call, including its own retries. Example with no cancel: the
	/// first call fails, so attempts go 0→1 and it retries; that fails, so 1→2 and it retries
	/// again; the third failure finds 2 &lt; 2 false and reports GOOGLE_AUTH_FAILED.
	/// </summary>
	void ProcessSocialAuthentication( bool success )
	{
		// A cancelled prompt stores DontTryGoogleAuth = 1, which blocks further retries below and
		// turns the final error into GOOGLE_AUTH_CANCELLED.
		if( ( (GooglePlayGames.PlayGamesPlatform)Social.Active).DidUserCancelLastSigninAttempt() )
		{
			PlayerPrefs.SetInt( "DontTryGoogleAuth", 1 );
			PlayerPrefs.Save ();
		}
		
		/* USE LERPZ AS A FAILURE CONDITION - THE SDK CAN RETURN A FAKE 
		ACCOUNT BASED ON ITUNES CREDENTIALS */
		
		if( success && Social.localUser.authenticated && !Social.localUser.userName.ToLower().Equals( "lerpz" ) )
		{
			// Success clears the cancel flag before the token request.
			PlayerPrefs.SetInt( "DontTryGoogleAuth", 0 );
			PlayerPrefs.Save ();
			HandleSocialAuthenticationSuccess();
		}
		else
		{
			int dontTryAuth= PlayerPrefs.GetInt( "DontTryGoogleAuth", 0 );
			if( _socialAuthRetryAttempts < MAX_RETRY_ATTEMPTS && dontTryAuth != 1 )
			{
				++_socialAuthRetryAttempts;
				
				Social.localUser.Authenticate(ProcessSocialAuthentication);
			}
			else
			{
				_ui.NotifyRecoverableError( ( dontTryAuth == 1 ) ? SignInToCrossPlatformAccount.RecoverableErrorConditions.GOOGLE_AUTH_CANCELLED : SignInToCrossPlatformAccount.RecoverableErrorConditions.GOOGLE_AUTH_FAILED );
			}
		}
	}
	
	void HandleSocialAuthenticationSuccess()
	{
		bool aTokenAquired = false;
		// Which token source is used depends on _userInteractionRequired; a null or empty result
		// counts as no token.
		string token = _userInteractionRequired ? CrossComs.GetRetriedToken() : CrossComs.GetAndroidGooglePlusToken( Social.localUser.userName, ((GooglePlayGames.PlayGamesPlatform)Social.Active).GetAPIClient(), false );
		aTokenAquired = !string.IsNullOrEmpty( token );
		
		if( !aTokenAquired )
		{
			// With no token, the flag sends the next fetch to the retried token. An error is shown
			// only once an auth code intent has also returned; otherwise this call ends with no
			// request and no message.
			if( CrossComs.CheckIfUserInteractionRequired() )
			{
				_userInteractionRequired = true;
			}
			
			if( CrossComs.CheckIfUserInteractionRequired() && CrossComs.CheckIfAuthCodeIntentReturned() )
			{
				_ui.NotifyRecoverableError( SignInToCrossPlatformAccount.RecoverableErrorConditions.GOOGLE_AUTH_FAILED );
			}
		}

		if( aTokenAquired )
		{
			AccountsService service = base.AccountsService as AccountsService;
			// DummyAccount behaviour stays on through the whole request chain and is set back to LocalAccount
			// only when the chain succeeds or the mediator is destroyed.
			service.SetUpdateBehaviour( Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.DummyAccount );
			
			// True when no saved credentials match this Google user id; passed on as the last
			// argument of SetGooglePlusCredentials.
			bool isNewCredentials = _manager.GetCredentialsItemFromSocialId( Social.localUser.id ) == null;
			
			// The completion handler is attached before CreateMasterSessionEx starts, so it is in
			// place when the request completes.
			Accounts.OnMasterSessionExRequestCompleted += HandleOnMasterSessionExRequestCompleted;
			
			
			service.GetDummyAccount().SetGooglePlusCredentials( Social.localUser.id, 0, Social.localUser.userName, Belvevik.Shared.Utility.Utilities.GetChannelAquisitionPartnerName(), Belvevik.Shared.Utility.Utilities.GetPublishChannelName(), Belvevik.Shared.Utility.Utilities.GetChannelAquisitionPartnerID(), token, Belvevik.Shared.Utility.Utilities.GetClientPlatformIDForDigitPlatformAPI(), isNewCredentials );
			service.CreateMasterSessionEx();
		}		
	}
	
	/// <summary>
	/// requireAdhocCredentials comes from the view and is true when no saved credentials match the
	/// typed email.
	/// </summary>
	public void SignInToDigitAccount( string username, string password, bool requireAdhocCredentials )
	{
		Accounts.OnMasterSessionExRequestCompleted += HandleOnMasterSessionExRequestCompleted;

		AccountsService service = base.AccountsService as AccountsService;
		service.SetUpdateBehaviour( Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.DummyAccount );
		
		// Any platform not listed below, the editor included, signs in as DesktopBrowser.
		UserAccount.ClientPlatform clientPlatform = UserAccount.ClientPlatform.DesktopBrowser;
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			clientPlatform = UserAccount.ClientPlatform.iOS;
		else if (Application.platform == RuntimePlatform.Android)
			clientPlatform = UserAccount.ClientPlatform.GooglePlay;
		else if (Application.platform == RuntimePlatform.WSAPlayerARM || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WP8Player)
			clientPlatform = UserAccount.ClientPlatform.WindowsStoreApp;
		
		// The password goes in with LoginSources.login and the platform chosen above; the extra
		// name is left empty and both numeric ids are left at zero.
		service.GetDummyAccount().SetGenericCredentialsForMobile(username, 0, string.Empty, Belvevik.Shared.Utility.Utilities.GetChannelAquisitionPartnerName(), Belvevik.Shared.Utility.Utilities.GetPublishChannelName(), 0, password, clientPlatform, UserAccount.LoginSources.login, requireAdhocCredentials );
		service.CreateMasterSessionEx();
	}
	
	/// <summary>
	/// Puts the service back to LocalAccount and detaches all three chain handlers. Removing a
	/// handler that is not attached has no effect, so this works at any point in the chain.
	/// </summary>
	public override void OnDestroy ()
	{
		AccountsService accountSvc = base.AccountsService as AccountsService;
		accountSvc.SetUpdateBehaviour( Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount );
		
		Accounts.OnMasterSessionExRequestCompleted -= HandleOnMasterSessionExRequestCompleted;
		Accounts.OnGetInstanceAccountsRequestCompleted -= HandleOnGetInstanceAccountsRequestCompleted;
		Accounts.OnGetAuthenticationMethodsCompleted -= HandleGetAuthenticationMethodsCompleted;
		
		base.OnDestroy ();
	}

	
	private void HandleOnMasterSessionExRequestCompleted (int code, string msg)
	{
		// Detaching first means one request result is handled once, and a later sign-in attaches
		// the handler afresh.
		Accounts.OnMasterSessionExRequestCompleted -= HandleOnMasterSessionExRequestCompleted;
		if (code == 200)
		{
			AccountsService service = base.AccountsService as AccountsService;
			
			// The next handler is attached before the credential bookkeeping and before the
			// instance accounts request starts.
			Accounts.OnGetInstanceAccountsRequestCompleted += HandleOnGetInstanceAccountsRequestCompleted;
			
			// A non-empty AdHocId means the server issued ad hoc credentials, which are stored as
			// a non-default item; the else branch only switches the default to an existing item.
			if (!string.IsNullOrEmpty(service.GetDummyAccount().AdHocId) ) 
			{
				if ( service.GetDummyAccount().LoginSource.Equals (UserAccount.LoginSources.google_plus.ToString())||
				    service.GetDummyAccount().IsLoginMethodCrossplatform() ) 
				{
					// Existing items are matched by social id first and then, for cross-platform
					// logins only, by cross-platform id; a match receives the new ad hoc id and
					// password.
					DynamicLoadingNGUIMediator.AdHocCredentialsItem item = _manager.GetCredentialsItemFromSocialId( service.GetDummyAccount().ExtraUserName );
					if( item == null && service.GetDummyAccount().IsLoginMethodCrossplatform() )
					{
						item = _manager.GetCredentialsItemFromCrossplatformId( service.GetDummyAccount().ExtraUserName );
					}
					
					if( item != null )
					{
						item.AdHocID = service.GetDummyAccount().AdHocId;
						item.AdHocPassword = service.GetDummyAccount().AdHocPassword;
						_manager.AddCredentialsItemAsNonDefault( item );
					}
					else
					{
						string digitId		= string.Empty;
						string socialId		= string.Empty;
						// A new item stores ExtraUserName in the social id slot for cross-platform
						// logins and in the digit id slot otherwise.
						if( service.GetDummyAccount().IsLoginMethodCrossplatform() )
						{
							digitId			= string.Empty;
							socialId		= service.GetDummyAccount().ExtraUserName;
						}
						else
						{
							digitId			= service.GetDummyAccount().ExtraUserName;
							socialId		= string.Empty;
						}
						_manager.AddCredentialsItemAsNonDefault(socialId, digitId, service.GetDummyAccount().AdHocId, service.GetDummyAccount().AdHocPassword );
					}
				}
				else
				{
					// Other login sources keep no user id, only the ad hoc pair.
					_manager.AddCredentialsItemAsNonDefault(string.Empty, string.Empty, service.GetDummyAccount().AdHocId, service.GetDummyAccount().AdHocPassword );
				}
				_manager.SaveAdHocCredentialsToPlayerPrefs();
			} 
			else 
			{
				DynamicLoadingNGUIMediator.AdHocCredentialsItem item = null;
				// Google, Game Center and cross-platform logins look up by social id and then by
				// cross-platform id; any other login treats ExtraUserName as an ad hoc id.
				if ( service.GetDummyAccount().LoginSource.Equals(UserAccount.LoginSources.google_plus.ToString()) || 
				    service.GetDummyAccount().LoginSource.Equals(UserAccount.LoginSources.game_center.ToString()) || 
				    service.GetDummyAccount().IsLoginMethodCrossplatform() ) 
				{
					item = _manager.GetCredentialsItemFromSocialId( service.GetDummyAccount().ExtraUserName );
					
					if( item == null )
					{
						item = _manager.GetCredentialsItemFromCrossplatformId( service.GetDummyAccount().ExtraUserName );
					}
				} 
				else
				{
					item = _manager.GetCredentialsItemFromAdHocId( service.GetDummyAccount().ExtraUserName );
				}
				
				// Saves only when the default actually changes, so signing in again with the
				// primary account writes nothing.
				if( item != null && item != _manager.GetPrimaryCredentials() )
				{
					_manager.SetCredentialsItemAsDefault( item );
					_manager.SaveAdHocCredentialsToPlayerPrefs();
				}
			}
			
			
			
			(base.AccountsService as AccountsService).GetInstanceAccountsFromMasterId ();
		}
		else if ( code == 12 ) 
		{
			// Codes 12, 11, 20 and 14 keep the panel open with a message; any other non-200 code
			// ends the flow through NotifySigninError.
			_ui.NotifyRecoverableError(SignInToCrossPlatformAccount.RecoverableErrorConditions.USERNAME_NOT_FOUND);
		}
		else if ( code == 11 ) 
		{
			_ui.NotifyRecoverableError(SignInToCrossPlatformAccount.RecoverableErrorConditions.PASSWORD_INVALID);
		}
		else if ( code == 20 )
		{
			_ui.NotifyRecoverableError(SignInToCrossPlatformAccount.RecoverableErrorConditions.ACCOUNT_BANNED);
		}
		else if ( code == 14 ) 
		{
			_ui.NotifyRecoverableError(SignInToCrossPlatformAccount.RecoverableErrorConditions.INVALID_DATA);
		}
		else
		{
			_ui.NotifySigninError (code, msg, global::Belvevik.Kotr.Events.Startup.DownloadIssueType.get_social_master_session_failed);
		}
	}
	
	/// <summary>
	/// Second step: on 200 it requests the authentication methods for the account, otherwise it
	/// reports get_social_instance_account_failed.
	/// </summary>
	void HandleOnGetInstanceAccountsRequestCompleted (int code, string msg)
	{
		Accounts.OnGetInstanceAccountsRequestCompleted -= HandleOnGetInstanceAccountsRequestCompleted;
		if (code == 200) 
		{
			AccountsService service = base.AccountsService as AccountsService;
			
			Accounts.OnGetAuthenticationMethodsCompleted += HandleGetAuthenticationMethodsCompleted;
			
			service.GetAuthenticationMethodsForAccount();	
		}
		else
		{
			_ui.NotifySigninError (code, msg, global::Belvevik.Kotr.Events.Startup.DownloadIssueType.get_social_instance_account_failed);
		}
	}
	
	private void HandleGetAuthenticationMethodsCompleted (int code, string msg)
	{
		Accounts.OnGetAuthenticationMethodsCompleted -= HandleGetAuthenticationMethodsCompleted;
		if (code == 200)
		{
			AccountsService accountSvc = base.AccountsService as AccountsService;
			// The service is back in LocalAccount mode before the view decides whether to commit
			// the account.
			accountSvc.SetUpdateBehaviour( Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount );
			
			_ui.NotifySignedIn();
		}
		else
		{
			_ui.NotifySigninError (code, msg, global::Belvevik.Kotr.Events.Startup.DownloadIssueType.get_social_authentication_methods_failed);
		}
	}
	
	/// <summary>
	/// Called by the view after a committed sign-in to make the dummy account the live account.
	/// </summary>
	public void UseNewAccount()
	{
		AccountsService service = base.AccountsService as AccountsService;
		service.MoveDummyAccountToLiveAccount ();
	}
}
