/*
 * Drives the sign-in panel where a player enters an email and password or picks Google sign-in,
 * and shows the outcome. Button clicks go to a SignInToCrossPlatformAccountMediator, which runs
 * the server requests and calls back into NotifySignedIn, NotifyRecoverableError or
 * NotifySigninError. InitUIFromCache must run before any button is used, because it supplies the
 * shared DynamicLoadingNGUIMediator blackboard and the confirm-popup flag and creates the
 * mediator. ReturnUIToCache tears both down again. Recoverable errors stay on the panel as
 * localized text, while other failures are written to the blackboard and the panel hides itself.
 */
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Events;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services;
using UnityEngine.SocialPlatforms;

public class SignInToCrossPlatformAccount : MediatedUi, IUIManaged
{
	/// <summary>
	/// Failures the player can correct on this panel; each maps to one localized message in
	/// NotifyRecoverableError and the panel stays open.
	/// </summary>
	public enum RecoverableErrorConditions
	{
		USERNAME_NOT_FOUND,
		PASSWORD_INVALID,
		ACCOUNT_BANNED,
		EMPTY_USERNAME,
		EMPTY_PASSWORD,
		INVALID_DATA,
		GOOGLE_AUTH_CANCELLED,
		GOOGLE_AUTH_FAILED
	}
	
	[SerializeField] UIInput _emailInput;
	[SerializeField] UIInput _passwordInput;
	
	[SerializeField] UIEventListener _signinButton;
	[SerializeField] UIEventListener _forgottenPasswordButton;
	[SerializeField] UIEventListener _closeButton;
	[SerializeField] UILabel _errorDisplay;
	[SerializeField] UIEventListener _googlePlusButton;
	
	private IUIStateManager _stateManager;
	/// <summary>
	/// Shared loading-flow mediator, used both as a key/value blackboard and as the store of saved
	/// ad hoc credentials; set only by InitUIFromCache and cleared by ReturnUIToCache.
	/// </summary>
	private DynamicLoadingNGUIMediator _behaviourTreeBlackboard;
	/// <summary>
	/// Second InitUIFromCache argument; when true, a successful sign-in opens a warning popup
	/// instead of committing the account here.
	/// </summary>
	private bool _showConfirmPopup ;
	
	public SignInToCrossPlatformAccount ()
	{
	}
	
	/// <summary>
	/// Wires the four buttons once per instance and sets the localized placeholder text of both
	/// inputs; the Google button is forced visible whatever its state in the scene.
	/// </summary>
	protected override void Awoken ()
	{
		base.Awoken ();
		
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		_signinButton.onClick += HandleSigninClick;
		_closeButton.onClick += HandleCloseClick;
		_forgottenPasswordButton.onClick += HandleForgottenPasswordClick;
		_googlePlusButton.onClick += HandleGoogleSignin;
		
		_googlePlusButton.gameObject.SetActive( true );
		
		_emailInput.defaultText = L10NUtils.Localize( "sign_in_label_email" );
		_passwordInput.defaultText = L10NUtils.Localize( "sign_in_label_password" );
	}
	
	private void HandleGoogleSignin (GameObject go)
	{
		// Clears any earlier error first, so a stale message is not left beside a new attempt.
		_errorDisplay.text = string.Empty;
		(_mediator as SignInToCrossPlatformAccountMediator).SignIntoGoogleAccount();
	}
	
	private void HandleForgottenPasswordClick(GameObject go)
	{
		Application.OpenURL("https://www.game-portal.example/password-reset/");
	}
	
	private void HandleSigninClick (GameObject go)
	{
		_errorDisplay.text = string.Empty;
		
		// Only a zero-length value counts as empty, so whitespace-only input goes on to the
		// server. The email check runs first, so with both fields blank only the username message
		// is shown.
		if (_emailInput.text.Length == 0) 
		{
			NotifyRecoverableError (SignInToCrossPlatformAccount.RecoverableErrorConditions.EMPTY_USERNAME);
			return;
		}
		if (_passwordInput.text.Length == 0) 
		{
			NotifyRecoverableError (SignInToCrossPlatformAccount.RecoverableErrorConditions.EMPTY_PASSWORD);
			return;
		}
		
		// When no saved credentials exist for this email the item is null, and the mediator is
		// told to request new ad hoc credentials (requireAdhocCredentials = true).
		DynamicLoadingNGUIMediator.AdHocCredentialsItem item = _behaviourTreeBlackboard.GetCredentialsItemFromCrossplatformId( _emailInput.text );
		(_mediator as SignInToCrossPlatformAccountMediator).SignInToDigitAccount (_emailInput.text, _passwordInput.text, (item==null) );
	}
	
	private void HandleCloseClick (GameObject go)
	{
		_stateManager.HideUI (this.gameObject);
	}
	
	/// <summary>
	/// Called by the mediator after all three account requests have returned 200.
	/// </summary>
	public void NotifySignedIn ()
	{
		if( !_showConfirmPopup )
		{
			// Marks the interactive stage as done and a master session as present on the
			// blackboard. It then makes the saved credentials for the typed email the default,
			// persists them, and promotes the signed-in dummy account to the live one.
			_behaviourTreeBlackboard.SetBlackboardValue(DynamicLoadingNGUIMediator.INTERACTIVE_STAGE_DONE_KEY, null, true);
			_behaviourTreeBlackboard.SetBlackboardValue(DynamicLoadingNGUIMediator.HAS_MASTER_SESSION_KEY, null, true);

			_behaviourTreeBlackboard.SetCredentialsItemAsDefault( _behaviourTreeBlackboard.GetCredentialsItemFromCrossplatformId( _emailInput.text ) );
			_behaviourTreeBlackboard.SaveAdHocCredentialsToPlayerPrefs();
			
			(_mediator as SignInToCrossPlatformAccountMediator).UseNewAccount();
			
		}
		else
		{
			//created post signin confirmation popup
			GameObject popup = _stateManager.InstantiateUI("PostSigninWarningPopup", _behaviourTreeBlackboard);
			_stateManager.ShowUI(popup);
		}
		
		// Runs after both branches, so the panel does not stay open after a successful sign-in.
		_stateManager.HideUI (this.gameObject);
	}
	
	/// <summary>
	/// Also used by the mediator for Google failures. A Play Games session that is still active is
	/// signed out first, so the next Google attempt starts from an unauthenticated state.
	/// </summary>
	public void NotifyRecoverableError( RecoverableErrorConditions condition )
	{
		if( Social.localUser.authenticated )
		{
			((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
		}
		
		switch ( condition )
		{
		case RecoverableErrorConditions.USERNAME_NOT_FOUND:
			_errorDisplay.text = L10NUtils.Localize( "UsernameNotFound" );
			break;
		case RecoverableErrorConditions.PASSWORD_INVALID:
			_errorDisplay.text = L10NUtils.Localize( "PasswordIncorrect" );
			break;
		case RecoverableErrorConditions.ACCOUNT_BANNED:
			_errorDisplay.text = L10NUtils.Localize( "banned_screen_desc" );
			break;
		case RecoverableErrorConditions.EMPTY_PASSWORD:
			_errorDisplay.text = L10NUtils.Localize( "PasswordBlank" );
			break;
		case RecoverableErrorConditions.EMPTY_USERNAME:
			_errorDisplay.text = L10NUtils.Localize( "UsernameBlank" );
			break;
		case RecoverableErrorConditions.INVALID_DATA:
			// INVALID_DATA reuses the short-password text from registration.
			_errorDisplay.text = L10NUtils.Localize ( "register_password_strength_short" );
			break;
		case RecoverableErrorConditions.GOOGLE_AUTH_FAILED:
			_errorDisplay.text = L10NUtils.Localize ( "google_auth_failed" );
			break;
		case RecoverableErrorConditions.GOOGLE_AUTH_CANCELLED:
			_errorDisplay.text = L10NUtils.Localize ( "google_auth_cancelled" );
			break;
		}
	}
	
	/// <summary>
	/// Non-recoverable path. The code, message and issue type go onto the blackboard under the
	/// account-detection error area, ERROR_OCCURED_KEY is set last once the details are in place,
	/// and the panel hides.
	/// </summary>
	public void NotifySigninError(int code, string msg, global::Belvevik.Kotr.Events.Startup.DownloadIssueType errorType )
	{
		_behaviourTreeBlackboard.SetBlackboardValue(DynamicLoadingNGUIMediator.ERROR_AREA_KEY, null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
		_behaviourTreeBlackboard.SetBlackboardValue(DynamicLoadingNGUIMediator.ERROR_TYPE_KEY, null, errorType);
		_behaviourTreeBlackboard.SetBlackboardValue (DynamicLoadingNGUIMediator.ERROR_SUBTYPE_KEY, null, code);
		_behaviourTreeBlackboard.SetBlackboardValue (DynamicLoadingNGUIMediator.ERROR_MESSAGE_KEY, null, msg);
		_behaviourTreeBlackboard.SetBlackboardValue (DynamicLoadingNGUIMediator.ERROR_OCCURED_KEY, null, true);
		
		_stateManager.HideUI (this.gameObject);
	}
	
	#region IUIManaged implementation
	
	public void InitUIFromCache (params object[] args)
	{
		
		// Expects args[0] to be the DynamicLoadingNGUIMediator and args[1] the confirm-popup bool;
		// with fewer than two it only logs and leaves the mediator unset.
		if( args.Length < 2 )
		{
			Logger.LogUi( LogLevel.DEBUG, string.Format("InitUIFromCache for EmailValidationPopup requires 2 args to open ( email, blackboard reference)::" + args.Length) );
			return;
		}
		
		_behaviourTreeBlackboard = (DynamicLoadingNGUIMediator) args[0];
		_showConfirmPopup = (bool)args[1];
		
		// A new mediator is built on each init, bound to this view and the blackboard.
		_mediator = new SignInToCrossPlatformAccountMediator( this, _behaviourTreeBlackboard );
	}
	
	public void ShowUI (OnAnimationCompleted callback)
	{
	}
	
	public void HideUI (OnAnimationCompleted callback)
	{
	}
	
	public void ReturnUIToCache ()
	{
		// Removes the mediator before dropping the blackboard reference, so a cached panel keeps
		// no link to the previous flow.
		RemoveMediator();
		_behaviourTreeBlackboard = null;
	}
	
	#endregion
}
