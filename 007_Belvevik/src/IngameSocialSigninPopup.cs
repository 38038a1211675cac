/*
 * Drives a modal popup for linking the game to a Google Play or Game Center account, switching one
 * set of widgets between a spinner, warning screens, result screens and an error screen.
 * SetDisplayMode is the one place that lays out each screen: it toggles the view holders, fills
 * the labels from localized keys, restyles the two buttons and rewires their click handlers to the
 * next step. InitUIFromCache must run before ShowUI and any click, because it records whether the
 * game is already saved across platforms and fetches the state manager that CloseWindow uses.
 * ShowUI creates the mediator and opens a Google Play warning. The login result comes back through
 * ShowError, NotifyNoConflict or NotifyConflict, and HideUI reloads the game when the final screen
 * asked for it.
 */
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Uses the _mediator field and RemoveMediator inherited from MediatedUi; _mediator is cast to
/// IngameSocialSigninPopupMediator wherever a login, account name or account reset is needed.
/// </summary>
public class IngameSocialSigninPopup : MediatedUi, IUIManaged
{
	/// <summary>
	/// _processingHolder and _normalViewHolder are shown one at a time: the spinner while
	/// PROCESSING, the normal view in every other mode.
	/// </summary>
	[SerializeField]
	private GameObject _processingHolder;
	
	[SerializeField]
	private GameObject _normalViewHolder;
	
	/// <summary>
	/// Inside the normal view exactly one of _twoButtonHolder and _oneButtonHolder is active; the
	/// warnings and GP_SUCCESS_CONFLICT use the pair, the other result screens and ERROR use the
	/// single button.
	/// </summary>
	[SerializeField]
	private GameObject _twoButtonHolder;
	
	/// <summary>
	/// The buttons only carry sprites; clicks go through the matching listeners, whose onClick
	/// handlers SetDisplayMode replaces on every mode change.
	/// </summary>
	[SerializeField]
	private UIImageButton _lhsButton;
	
	[SerializeField]
	private UIEventListener _lhsListener;
	
	[SerializeField]
	private UIImageButton _rhsButton;
	
	[SerializeField]
	private UIEventListener _rhsListener;
	
	[SerializeField]
	private GameObject _oneButtonHolder;
	
	[SerializeField]
	private UIImageButton _oneButton;
	
	/// <summary>
	/// In every mode that shows it, the single button just closes the window, so what happens next
	/// depends only on _reloadOnClose.
	/// </summary>
	[SerializeField]
	private UIEventListener _oneButtonListener;
	
	[SerializeField]
	private UILabel _titleLabel;
	
	[SerializeField]
	private UILabel _bodyLabel;
	
	// this controls the flow in the popup itself
	public enum DisplayMode
	{
		/// <summary>
		/// PROCESSING is the enum's zero value, so it is also what _currentMode holds before any
		/// mode has been set.
		/// </summary>
		PROCESSING,
		GC_WARNING_LOSE_1,
		GC_WARNING_LOSE_2,
		GC_WARNING_SAVED,
		GC_SUCCESS_NO_CONFLICT,
		GC_SUCCESS_CONFLICT,
		ERROR,
		
		GP_WARNING_ADHOC,
		GP_WARNING_SAVED,
	    GP_SUCCESS_NO_CONFLICT,
		GP_WARNING_LOSE_1,
		GP_WARNING_LOSE_2,
		GP_SUCCESS_CONFLICT,
	};
	
	/// <summary>
	/// Guards SetDisplayMode against repeats and tells SignOutOfGP whether it was clicked from
	/// GP_WARNING_LOSE_2.
	/// </summary>
	private DisplayMode _currentMode;
	
	
	
	/// <summary>
	/// Taken from InitUIFromCache's single argument; it picks the opening warning in ShowUI and
	/// decides in NotifyConflict whether a conflict is shown as a result or as a loss warning.
	/// </summary>
	private bool _currentGameSavedXPlatform;
	
	private IUIStateManager _stateManager;
	/// <summary>
	/// Read by HideUI; every mode except PROCESSING and GP_WARNING_LOSE_1 assigns it, and those two
	/// leave the previous value in place.
	/// </summary>
	private bool _reloadOnClose = false;
	
	///<summary>
	///    The different types of display modes are as follows:
	///    
	///    PROCESSING
	///      - shows the processing spinner when the "START" button is pressed
	///      - stops the spinner with the transition to any of the other display modes
	/// 
	///    GC_WARNING_LOSE_1
	///      - shows when pressing the game center button 
	///      - shows when we can be pretty sure the user hasn't done anything
	///      
	///    GC_WARNING_LOSE_2
	///      - second warning
	///      - shows when pressing the "START" button in the GC_WARNING_LOSE_1
	///      
	///    GC_WARNING_SAVED
	///      - shows when a game center game is saved and there has been no confilct detected
	///      
	///    GC_SUCCESS_NO_CONFLICT
	///      - connected to a GC account
	///      - no conflict detected
	///      - this gives the warning for permanent account connection (we've moved them into the cloud)
	///      
	///    GC_SUCCESS_CONFLICT
	///      - connected to a GC account
	///      - conflict detected so we're going to reload the game
	///      
	///      
	///    ERROR
	///    
	///    In addition to the isPlayerSaved flow all the same steps happen but in google play
	///    counterparts
	///    
    ///      They are:
	///    GP_WARNING_ADHOC,
	///    GP_WARNING_SAVED,
	///    GP_SUCCESS_NO_CONFLICT,
	///    GP_WARNING_LOSE_1,
	///    GP_WARNING_LOSE_2,
	///    GP_SUCCESS_CONFLICT,
	///</summary>
	public void SetDisplayMode(DisplayMode newMode)
	{
		// Asking for the current mode does nothing, so labels and handlers are rebuilt only on a
		// real change. For example, before any call _currentMode is PROCESSING, so
		// SetDisplayMode(PROCESSING) at that point leaves the holders as they are.
		if(_currentMode != newMode)
		{
			_currentMode = newMode;
			
			switch(_currentMode)
			{
				case DisplayMode.PROCESSING:
					
					// _processingHolder is already a GameObject, so .gameObject returns it.
					// PROCESSING leaves the labels and handlers untouched, which is why every
					// other case reassigns them all.
					this._processingHolder.gameObject.SetActive(true);
					this._normalViewHolder.gameObject.SetActive(false);
					
					break;
				case DisplayMode.GC_WARNING_LOSE_1:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(true);
					this._oneButtonHolder.SetActive(false);
					
					this._titleLabel.text = L10NUtils.Localize("settings_device_game_not_saved");
					this._bodyLabel.text = L10NUtils.Localize("settings_device_gc_adhoc_warning");
					
					
					this._lhsButton.normalSprite = "button_40px_navy_normal";
					this._lhsButton.hoverSprite = this._lhsButton.pressedSprite = "button_40px_navy_hover";
						
					this._rhsButton.normalSprite = "button_40px_red_normal";
					this._rhsButton.hoverSprite = this._rhsButton.pressedSprite = "button_40px_red_hover";
					
	 
				
	
					// Each handler is removed before it is added because removing an unsubscribed
					// delegate is a no-op in C#, while adding it twice would run it twice per
					// click. Modes are revisited, so without the removal a button could fire
					// CloseWindow or StartLogin more than once.
					this._lhsListener.onClick -= CloseWindow;
					this._lhsListener.onClick += CloseWindow;
					
					// Clearing the other candidates first leaves the right button with one step,
					// here the move to the second Game Center warning.
					this._rhsListener.onClick -= StartLogin;
					this._rhsListener.onClick -= ShowSecondGCWarning;
					this._rhsListener.onClick -= CloseWindow;
					this._rhsListener.onClick += ShowSecondGCWarning;
					
					this._reloadOnClose = false;
					
					break;
				case DisplayMode.GC_WARNING_LOSE_2:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(true);
					this._oneButtonHolder.SetActive(false);
					
					this._titleLabel.text = L10NUtils.Localize("settings_device_game_not_saved");
					this._bodyLabel.text = L10NUtils.Localize("popup_warning_message_second_white");
					
					
					this._lhsButton.normalSprite = "button_40px_navy_normal";
					this._lhsButton.hoverSprite = this._lhsButton.pressedSprite = "button_40px_navy_hover";
						
					this._rhsButton.normalSprite = "button_40px_red_normal";
					this._rhsButton.hoverSprite = this._rhsButton.pressedSprite = "button_40px_red_hover";
					
	 
				
	
					this._lhsListener.onClick -= CloseWindow;
					this._lhsListener.onClick += CloseWindow;
					
					// Confirming the second warning starts the login; the left button still just
					// closes.
					this._rhsListener.onClick -= StartLogin;
					this._rhsListener.onClick -= ShowSecondGCWarning;
					this._rhsListener.onClick -= CloseWindow;
					this._rhsListener.onClick += StartLogin;
					
					this._reloadOnClose = false;

					break;
				case DisplayMode.GC_WARNING_SAVED:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(true);
					this._oneButtonHolder.SetActive(false);

					this._titleLabel.text = L10NUtils.Localize("settings_device_game_center");
					this._bodyLabel.text = L10NUtils.Localize("settings_device_gc_signout_warning");
					
					this._lhsButton.normalSprite = "button_40px_navy_normal";
					this._lhsButton.hoverSprite = this._lhsButton.pressedSprite = "button_40px_navy_hover";
						
					this._rhsButton.normalSprite = "button_40px_blue_normal";
					this._rhsButton.hoverSprite = this._rhsButton.pressedSprite = "button_40px_blue_hover";
	 
					this._lhsListener.onClick -= CloseWindow;
					this._lhsListener.onClick += CloseWindow;
					
					this._rhsListener.onClick -= StartLogin;
					this._rhsListener.onClick -= ShowSecondGCWarning;
					this._rhsListener.onClick -= CloseWindow;
					// With a saved game one confirmation is enough, so the right button goes
					// straight to StartLogin.
					this._rhsListener.onClick += StartLogin;

					this._reloadOnClose = false;

					break;
				case DisplayMode.GC_SUCCESS_NO_CONFLICT:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(false);
					this._oneButtonHolder.SetActive(true);
					
					this._titleLabel.text = L10NUtils.Localize("adhoc_choose_ios_title");
					this._bodyLabel.text = L10NUtils.Localize("settings_device_gc_signedin");
	
					this._oneButtonListener.onClick -= CloseWindow;
					this._oneButtonListener.onClick += CloseWindow;
					

					this._reloadOnClose = false;

					break;
				case DisplayMode.GC_SUCCESS_CONFLICT:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(false);
					this._oneButtonHolder.SetActive(true);
					
					this._titleLabel.text = L10NUtils.Localize("adhoc_choose_ios_title");
					// The as cast needs _mediator to be an IngameSocialSigninPopupMediator, which
					// ShowUI creates; any other type gives null and the call throws
					// NullReferenceException. The account name fills the format placeholder of the
					// localized template.
					this._bodyLabel.text = string.Format(L10NUtils.Localize("settings_device_reload"), (_mediator as IngameSocialSigninPopupMediator).GetNewAccountName());

					this._oneButtonListener.onClick -= CloseWindow;
					this._oneButtonListener.onClick += CloseWindow;

					this._reloadOnClose = true;

					break;
				case DisplayMode.ERROR:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(false);
					this._oneButtonHolder.SetActive(true);
					
					this._titleLabel.text = L10NUtils.Localize("adhoc_ios_invalid_title");
					// ShowError leads here after it has already signed out of Google Play.
					this._bodyLabel.text = L10NUtils.Localize("settings_device_gp_signin_fail");
	
					this._oneButtonListener.onClick -= CloseWindow;
					this._oneButtonListener.onClick += CloseWindow;
					
					this._reloadOnClose = false;

					break;
						case DisplayMode.GP_WARNING_ADHOC:
					
					// Shown on open when the game is not yet saved across platforms. Confirming
					// here starts the login at once, and the two-step loss warning comes only
					// after NotifyConflict reports a conflict.
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(true);
					this._oneButtonHolder.SetActive(false);

					this._titleLabel.text = L10NUtils.Localize("settings_device_game_not_saved");
					this._bodyLabel.text = L10NUtils.Localize("settings_device_gp_adhoc_warning");
					
					this._lhsButton.normalSprite = "button_40px_navy_normal";
					this._lhsButton.hoverSprite = this._lhsButton.pressedSprite = "button_40px_navy_hover";
						
					this._rhsButton.normalSprite = "button_40px_blue_normal";
					this._rhsButton.hoverSprite = this._rhsButton.pressedSprite = "button_40px_blue_hover";
	
					this._lhsListener.onClick -= CloseWindow;
					// SignOutOfGP is stripped too because the conflict screens put it on the left
					// button, and these modes want a plain close.
					this._lhsListener.onClick -= SignOutOfGP;
					this._lhsListener.onClick += CloseWindow;
					
					this._rhsListener.onClick -= StartLogin;
					this._rhsListener.onClick -= ShowSecondGCWarning;
					this._rhsListener.onClick -= ShowSecondGPWarning;
					this._rhsListener.onClick -= CloseWindow;
					this._rhsListener.onClick += StartLogin;

					this._reloadOnClose = false;
					break;
				case DisplayMode.GP_WARNING_SAVED:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(true);
					this._oneButtonHolder.SetActive(false);
					
					// Shown on open when the game is already saved across platforms; the right
					// button starts the login directly.
					this._titleLabel.text = L10NUtils.Localize("adhoc_choose_google_title");
					this._bodyLabel.text = L10NUtils.Localize("settings_device_gp_signout_warning");
					
					this._lhsButton.normalSprite = "button_40px_navy_normal";
					this._lhsButton.hoverSprite = this._lhsButton.pressedSprite = "button_40px_navy_hover";
						
					this._rhsButton.normalSprite = "button_40px_blue_normal";
					this._rhsButton.hoverSprite = this._rhsButton.pressedSprite = "button_40px_blue_hover";

					this._lhsListener.onClick -= CloseWindow;
					this._lhsListener.onClick -= SignOutOfGP;
					this._lhsListener.onClick += CloseWindow;
					
					this._rhsListener.onClick -= StartLogin;
					this._rhsListener.onClick -= ShowSecondGCWarning;
					this._rhsListener.onClick -= ShowSecondGPWarning;
					this._rhsListener.onClick -= CloseWindow;
					this._rhsListener.onClick += StartLogin;
					
					this._reloadOnClose = false;

					break;
				case DisplayMode.GP_SUCCESS_NO_CONFLICT:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(false);
					this._oneButtonHolder.SetActive(true);
					
					this._titleLabel.text = L10NUtils.Localize("adhoc_choose_google_title");
					this._bodyLabel.text = L10NUtils.Localize("settings_device_gp_signedin");
	
					this._oneButtonListener.onClick -= CloseWindow;
					this._oneButtonListener.onClick += CloseWindow;
					
					this._reloadOnClose = false;

					break;
				case DisplayMode.GP_WARNING_LOSE_1:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(true);
					this._oneButtonHolder.SetActive(false);
					
					this._titleLabel.text = L10NUtils.Localize("settings_device_existing_game");
					// NotifyConflict leads here when the current game is not saved across
					// platforms. _reloadOnClose is not assigned, so on the usual path
					// GP_WARNING_ADHOC, then PROCESSING, then this mode, it is still false from
					// GP_WARNING_ADHOC. Declining signs out and closes without a reload.
					this._bodyLabel.text = string.Format(L10NUtils.Localize("settings_device_existing_game_warning"), (_mediator as IngameSocialSigninPopupMediator).GetNewAccountName());
					
										
					this._lhsButton.normalSprite = "button_40px_navy_normal";
					this._lhsButton.hoverSprite = this._lhsButton.pressedSprite = "button_40px_navy_hover";
						
					this._rhsButton.normalSprite = "button_40px_blue_normal";
					this._rhsButton.hoverSprite = this._rhsButton.pressedSprite = "button_40px_blue_hover";
	
	

					this._lhsListener.onClick -= CloseWindow;
					this._lhsListener.onClick -= SignOutOfGP;
					this._lhsListener.onClick += SignOutOfGP;
					
					this._rhsListener.onClick -= StartLogin;
					this._rhsListener.onClick -= ShowSecondGPWarning;
					this._rhsListener.onClick -= CloseWindow;
					
					// Accepting does not switch accounts yet; it moves on to the second warning.
					this._rhsListener.onClick += ShowSecondGPWarning;
					
					break;
				case DisplayMode.GP_WARNING_LOSE_2:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(true);
					this._oneButtonHolder.SetActive(false);
					
					this._titleLabel.text = L10NUtils.Localize("settings_device_lose_progress");
					this._bodyLabel.text = L10NUtils.Localize("popup_warning_message_second_white");
					
					
					this._lhsButton.normalSprite = "button_40px_navy_normal";
					this._lhsButton.hoverSprite = this._lhsButton.pressedSprite = "button_40px_navy_hover";
						
					this._rhsButton.normalSprite = "button_40px_blue_normal";
					this._rhsButton.hoverSprite = this._rhsButton.pressedSprite = "button_40px_blue_hover";
					
	
	
					// Declining at the second warning signs out of Google Play; SignOutOfGP clears
					// _reloadOnClose for this mode, so the local game is kept.
					this._lhsListener.onClick -= CloseWindow;
					this._lhsListener.onClick -= SignOutOfGP;
					this._lhsListener.onClick += SignOutOfGP;
					
					this._rhsListener.onClick -= StartLogin;
					this._rhsListener.onClick -= ShowSecondGPWarning;
					this._rhsListener.onClick -= CloseWindow;
					// Accepting closes with _reloadOnClose true, so the game reloads into the
					// newly signed-in account.
					this._rhsListener.onClick += CloseWindow;
					
					// this is for when the user decides not to sign out and the game will reload with the new user
					this._reloadOnClose = true;
					break;
				case DisplayMode.GP_SUCCESS_CONFLICT:
					
					this._processingHolder.SetActive(false);
					this._normalViewHolder.SetActive(true);
					this._twoButtonHolder.SetActive(true);
					this._oneButtonHolder.SetActive(false);
					
					this._titleLabel.text = L10NUtils.Localize("settings_device_existing_game");
					// NotifyConflict leads here when the current game was already saved across
					// platforms. Both buttons close with _reloadOnClose true, and the left one
					// first signs out of Google Play.
					this._bodyLabel.text = string.Format(L10NUtils.Localize("settings_device_lose_progress_warning"), (_mediator as IngameSocialSigninPopupMediator).GetNewAccountName());
					
					this._lhsButton.normalSprite = "button_40px_navy_normal";
					this._lhsButton.hoverSprite = this._lhsButton.pressedSprite = "button_40px_navy_hover";
						
					this._rhsButton.normalSprite = "button_40px_blue_normal";
					this._rhsButton.hoverSprite = this._rhsButton.pressedSprite = "button_40px_blue_hover";
	

					this._lhsListener.onClick -= CloseWindow;
					this._lhsListener.onClick -= SignOutOfGP;
					this._lhsListener.onClick += SignOutOfGP;
					
					this._rhsListener.onClick -= StartLogin;
					this._rhsListener.onClick -= ShowSecondGCWarning;
					this._rhsListener.onClick -= CloseWindow;
					this._rhsListener.onClick += CloseWindow;

					this._reloadOnClose = true;

					break;
			}
		}
	}
	
	/// <summary>
	/// The cast of Social.Active to PlayGamesPlatform requires Google Play Games to be the active
	/// social platform. The flag is written and saved before CloseWindow runs.
	/// </summary>
	private void SignOutOfGP(GameObject go)
	{
		((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).SignOut();
		
		// set the flag to prevent auth on startup
		Belvevik.Kotr.Services.UserPrefs.SetInt("DontTryGoogleAuth", 1, false);
		UserPrefs.Save();
		
		if(this._currentMode == DisplayMode.GP_WARNING_LOSE_2)
		{
			this._reloadOnClose = false;
		}
		
		this.CloseWindow(go);
	}
	
	/// <summary>
	/// Hides the popup through the state manager fetched in InitUIFromCache. The GameObject
	/// parameter is ignored and exists only to match the onClick handler signature shared by all
	/// click handlers.
	/// </summary>
	private void CloseWindow(GameObject go)
	{
		this._stateManager.HideUI(this.gameObject);
	}
	
	/// <summary>
	/// Moves from the first loss warning to the second; the clicked object is ignored.
	/// </summary>
	private void ShowSecondGCWarning(GameObject go)
	{
		this.SetDisplayMode(DisplayMode.GC_WARNING_LOSE_2);
	}
	
	private void ShowSecondGPWarning(GameObject go)
	{
		this.SetDisplayMode(DisplayMode.GP_WARNING_LOSE_2);
	}
	
	/// <summary>
	/// The spinner is set before TriggerLogin, so if the mediator reports a result before
	/// TriggerLogin returns, that result screen replaces the spinner instead of being overwritten
	/// by it.
	/// </summary>
	private void StartLogin(GameObject go)
	{
		this.SetDisplayMode(DisplayMode.PROCESSING);
		(_mediator as IngameSocialSigninPopupMediator).TriggerLogin();
	}
	
    /// <summary>
    /// Signs out of Google Play before showing the error, so a failed attempt leaves no active
    /// session.
    /// </summary>
    public void ShowError() 
	{
		((GooglePlayGames.PlayGamesPlatform)UnityEngine.Social.Active).SignOut();
		this.SetDisplayMode(DisplayMode.ERROR);
	}
	
	/// <summary>
	/// Always shows the Google Play success screen, whichever screen opened the login.
	/// </summary>
	public void NotifyNoConflict()
	{
		this.SetDisplayMode(DisplayMode.GP_SUCCESS_NO_CONFLICT);
	}
	
	/// <summary>
	/// For example, with _currentGameSavedXPlatform true the conflict screen shows and reloads on
	/// close; with false the player first gets GP_WARNING_LOSE_1 and can still sign out and keep
	/// the local game.
	/// </summary>
	public void NotifyConflict()
	{
		if(this._currentGameSavedXPlatform)
		{
			this.SetDisplayMode(DisplayMode.GP_SUCCESS_CONFLICT);
		}
		else
		{
			this.SetDisplayMode(DisplayMode.GP_WARNING_LOSE_1);
		}
	}
		
	
	/// <param name="args">Arg 0 is whether or not the game has been saved to the cloud before (bool).</param>
	public void InitUIFromCache(params object[] args)
	{
		// A wrong argument count is only logged. _currentGameSavedXPlatform then keeps its earlier
		// value, which is false on a fresh instance, so ShowUI opens GP_WARNING_ADHOC.
		if (args.Length != 1)
		{
			Belvevik.Lumberjack.Logger.LogUi(LogLevel.ERROR, "Ingame Social Signin Popup requires one argument");
		}
		else
		{
			// Unboxing with (bool) throws InvalidCastException if the argument is not a boxed
			// bool.
			this._currentGameSavedXPlatform = (bool)args[0];
		}
		
		// Assigned even after a bad argument count, so CloseWindow still works.
		_stateManager = ClientSingleton.Instance.UIStateManager;
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		// A new mediator is created on every show; ReturnUIToCache removes it again.
		_mediator = new IngameSocialSigninPopupMediator(this);
		
		// The animation callback is not invoked; the opening screen is chosen from the flag that
		// InitUIFromCache stored.
		if(this._currentGameSavedXPlatform)
		{
			this.SetDisplayMode(DisplayMode.GP_WARNING_SAVED);
		}
		else
		{
			this.SetDisplayMode(DisplayMode.GP_WARNING_ADHOC);
		}
	}

	/// <summary>
	/// Only GP_SUCCESS_CONFLICT, GC_SUCCESS_CONFLICT and GP_WARNING_LOSE_2 set _reloadOnClose, so
	/// closing from any of those states (including via SignOutOfGP, which routes through
	/// CloseWindow, except from GP_WARNING_LOSE_2) wipes local data and reloads the scene. The
	/// callback is never invoked here.
	/// </summary>
	public void HideUI(OnAnimationCompleted callback)
	{
		// The account is reset before the scene load so that the reloaded game state does not pick
		// up the previous player's local data.
		if(_reloadOnClose)
		{
			// reset the local data so it'll be safe to switch over
			(_mediator as IngameSocialSigninPopupMediator).ResetAccount();
			
			// go back to the dynamic loading scene so that the game state can be reloaded
			ClientSingleton.Instance.TransitionManager.LoadScene("dynamicloading", false);
		}
	}
	
	public void ReturnUIToCache()
	{
		// Pairs with the mediator created in ShowUI, so each show starts with a fresh one.
		RemoveMediator();
	}
}
