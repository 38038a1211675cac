/*
 * Drives the loading screen: it shows asset download progress, account choices (continue, save,
 * sign in, sign out, start new) and error text, and slides a background panel between hidden,
 * footer and fullscreen positions. A DynamicLoadingNGUIMediator created in Start runs the flow and
 * pushes changes in through SetUIState, SetErrorValues, ProgressUpdate, SetUsername and
 * SetProgressBarState. Button handlers either write flags into the mediator's blackboard or open
 * popups through the UI state manager. Popup shown and hidden events re-apply the current state
 * with force, so controls hidden for a popup return once the stack is empty. Screen size changes
 * recompute sprite sizes and tween targets, and a load-game request switches to the settlement
 * scene.
 */
using UnityEngine;
using Screen = UnityEngine.Screen;
using System.Collections;
using Belvevik;
using Belvevik.Kotr;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.Client.Events;
using Belvevik.StateManager.API;
using Belvevik.Shared;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Events;
using Belvevik.Lumberjack;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using GooglePlayGames;
using static Belvevik.Kotr.Events.Startup;
using System;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;


/// <summary>
/// _state holds the last state the mediator set, and _isPopupOpen changes what SetUIState turns on,
/// so the two together decide every visible control.
/// </summary>
public class DynamicLoadingNGUI : MediatedUi
{
	/// <summary>
	/// Screen modes set by the mediator. A state with no case in SetUIState's switch keeps the
	/// previous status text and background target.
	/// </summary>
	public enum DynamicLoadingUIState
	{
		DLUIS_UNSET,
		DLUIS_ERROR,
		DLUIS_ASSET_LOADING,
		DLUIS_FINDING_ACCOUNT,
		DLUIS_NEW_ACCOUNT,
		DLUIS_CONTINUE_SAVE,
		DLUIS_CONTINUE_SIGN_OUT,
		DLUIS_LOGGING_IN,
		DLUIS_TERMS_OF_SERVICE,
		DLUIS_GAMECENTER_ERROR
	};

	/// <summary>
	/// Progress bar colours; SetProgressBarState swaps the bar's sprite between the two serialized
	/// sprites.
	/// </summary>
	public enum DynamicLoadingProgressBarState
	{
		DLPBS_ORANGE,
		DLPBS_BLUE,
	};

	/// <summary>
	/// Background panel positions; SetBackgroundState chooses a tween group from the pair of
	/// current and requested positions.
	/// </summary>
	public enum DynamicLoadingBackgroundState
	{
		HIDDEN,
		FOOTER,
		FULLSCREEN
	};

	private const string PLATFORMID = "google";
	/// <summary>
	/// Key of a scene argument read in Start; when present its bool value is copied to the
	/// blackboard entry "signout_on_scene_load".
	/// </summary>
	public static readonly string AUTO_SIGN_OUT_ARG = "sign_out";

	[SerializeField] private UILabel _statusLabel = null;
	[SerializeField] private GameObject _progressBarHolder = null;
	[SerializeField] private SimpleProgressBar _progressBar = null;
	[SerializeField] private UISprite _orangeProgressBar = null;
	[SerializeField] private UISprite _blueProgressBar = null;
	[SerializeField] private UILabel _progressCompleteLabel = null;
	[SerializeField] private GameObject _errorGroup = null;
	[SerializeField] private GameObject _errorButtonHolder = null;
	[SerializeField] private UILabel _errorTextDisplay = null;
	[SerializeField] private UIImageButton _restartButton = null;
	[SerializeField] private GameObject _interactionHolder = null;
	[SerializeField] private GameObject _accountNameHolder = null;
	[SerializeField] private UILabel _usernameLabel = null;
	[SerializeField] private UIImageButton _mainInteractionButton = null;
	[SerializeField] private UILabel _mainInteractionButtonLabel = null;
	[SerializeField] private GameObject _accountManangementHolder = null;
	[SerializeField] private UIImageButton _accountButton = null;
	[SerializeField] private UILabel _accountButtonLabel = null;
	[SerializeField] private UIEventListener _signinButton = null;
	[SerializeField] private UIEventListener _websiteLink = null;
	[SerializeField] private GameObject _saveInstructionsFooter = null;
	[SerializeField] private UILabel _saveInstructionsLabel = null;
	[SerializeField] private GameObject _signinFooter = null;
	[SerializeField] private GameObject _digitLogo = null;
	[SerializeField] private UISprite _bottomBackgroundSprite = null;
	[SerializeField] private TweenPosition _tweenOnScreen = null;
	[SerializeField] private TweenPosition _tweenToFullscreen = null;
	[SerializeField] private TweenPosition _tweenFullscreenFromClosed = null;
	[SerializeField] private TweenGroup _onScreenGroup = null;
	[SerializeField] private TweenGroup _toFullscreenGroup = null;
	[SerializeField] private TweenGroup _fullscreenFromClosedGroup = null;
	/// <summary>
	/// Starts as DLUIS_UNSET, so the first SetUIState call with any other state always applies.
	/// </summary>
	private DynamicLoadingUIState _state = DynamicLoadingUIState.DLUIS_UNSET;
	private DynamicLoadingProgressBarState _progressBarState = DynamicLoadingProgressBarState.DLPBS_ORANGE;
	private IUIStateManager _uiStateManager = null;
	private bool _signinScreenShown;
	/// <summary>
	/// True from the first managed UI shown over this screen until a hide leaves nothing on top.
	/// </summary>
	private bool _isPopupOpen;
	/// <summary>
	/// Where the background panel is now; SetBackgroundState compares against it to pick a tween
	/// and ignores a request for the same position.
	/// </summary>
	private DynamicLoadingBackgroundState _currentState = DynamicLoadingBackgroundState.HIDDEN;
	/// <summary>
	/// Background position the current state wants. It is applied at once when no popup is open;
	/// otherwise it waits until the stack empties and SetUIState is forced again.
	/// </summary>
	private DynamicLoadingBackgroundState _stateToReturnToFromPopup;
	/// <summary>
	/// Localization key behind the status label, which CheckWebLocalisation compares with the label
	/// text to tell an unresolved key from a translated string.
	/// </summary>
	private string _locaKey = string.Empty;

	// Use this for initialization
	void Start()
	{
		// The scene cache and depth range are set up before any popup can be instantiated from
		// this screen.
		_uiStateManager = ClientSingleton.Instance.UIStateManager;
		_uiStateManager.SetupSceneCache(ClientSingleton.Instance.transform);
		ClientSingleton.Instance.RegisterBackButtonEvents();
		_uiStateManager.SetMinMaxZ(300, 100);

		// Removing each handler before adding it ensures the static events hold at most one copy
		// of it.
		UIStateManagerEvents.OnUIShownDelegate -= HandleOnUIShown;
		UIStateManagerEvents.OnUIShownDelegate += HandleOnUIShown;
		UIStateManagerEvents.OnUIHiddenDelegate -= HandleOnUIHidden;
		UIStateManagerEvents.OnUIHiddenDelegate += HandleOnUIHidden;

		// Mediator Getter / Setter
		_mediator = new DynamicLoadingNGUIMediator(this);
		// Mediator events are registered before the first asset request further down is made.
		_mediator.RegisterEvents();

		// Error Group
		_errorGroup.SetActive(false);
		// Error controls stay hidden until the mediator sets DLUIS_ERROR.
		_errorButtonHolder.SetActive(false);

		// Interactions
		UIEventListener.Get(_mainInteractionButton.gameObject).onClick -= HandleNewGameClick;
		UIEventListener.Get(_restartButton.gameObject).onClick -= HandleReset;
		// The progress bar area doubles as a continue button, but HandleProgressClick acts only in
		// DLUIS_CONTINUE_SAVE.
		UIEventListener.Get(_progressBarHolder.gameObject).onClick -= HandleProgressClick;
		UIEventListener.Get(_mainInteractionButton.gameObject).onClick += HandleNewGameClick;
		UIEventListener.Get(_restartButton.gameObject).onClick += HandleReset;
		UIEventListener.Get(_progressBarHolder.gameObject).onClick += HandleProgressClick;

		//Sign-in button
		_signinButton.onClick += HandleOverwriteSigninClick;

		// Load the default web page link on click
		_websiteLink.onClick += HandleWebsiteLinkClick;


		// Start off by triggering our first attempt to get started on assets
		(_mediator as DynamicLoadingNGUIMediator).HandleAssetInitRequest();
		UpdateInterval = 0.1f;
		// Both static subscriptions here are removed again in OnDestroy.
		Belvevik.Kotr.Events.Startup.OnRequestToLoadGameDelegate += LoadSettlement;
		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += HandleScreenSizeChange;
		// Lays out once for the current screen, because the size change event only fires on later
		// changes.
		UpdateSizesAndPositions(Screen.width,Screen.height);

		// Handle the out of game overwrite request
		object signOutArg = ClientSingleton.Instance.TransitionManager.GetSceneArg(AUTO_SIGN_OUT_ARG);
		// The argument must be a bool, since it is cast directly. After copying it, every scene
		// argument is cleared, not only this one.
		if (signOutArg != null)
		{
			(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("signout_on_scene_load", null, (bool)signOutArg);
			ClientSingleton.Instance.TransitionManager.ClearSceneArgs();
		}
	}

	/// <summary>
	/// Opens the studio web page outside the app.
	/// </summary>
	private void HandleWebsiteLinkClick(GameObject go)
	{
		Application.OpenURL("https://www.studio.example/");
	}

	/// <summary>
	/// The sign-in button opens a warning popup first, handing it the mediator.
	/// </summary>
	private void HandleOverwriteSigninClick(GameObject go)
	{
		GameObject sigInOutIntoAccountNoTyc = _uiStateManager.InstantiateUI("PreSigninWarningPopup", _mediator);
		_uiStateManager.ShowUI(sigInOutIntoAccountNoTyc);
	}

	/// <summary>
	/// Attached to the account button only in DLUIS_NEW_ACCOUNT; opens the cross-platform sign-in
	/// screen with the mediator.
	/// </summary>
	private void HandleSigninClick(GameObject go)
	{
		GameObject sigInOutIntoAccountNoTyc = _uiStateManager.InstantiateUI("SignIntoCrossPlatformAccount", _mediator, false);
		_uiStateManager.ShowUI(sigInOutIntoAccountNoTyc);
		_signinScreenShown = true;
	}

	/// <summary>
	/// Attached to the account button only in DLUIS_CONTINUE_SIGN_OUT. It removes the primary ad
	/// hoc credentials when the mediator has any. The platform sign-out casts Social.Active to
	/// PlayGamesPlatform, so that platform must be active whenever the local user is authenticated.
	/// </summary>
	private void HandleSignoutClick(GameObject go)
	{
		DynamicLoadingNGUIMediator mediator = _mediator as DynamicLoadingNGUIMediator;
		DynamicLoadingNGUIMediator.AdHocCredentialsItem primaryUser = mediator.GetPrimaryCredentials();
		if (primaryUser != null)
		{
			mediator.RemoveAdhocCredentialsFromAccount( primaryUser.AdHocID );
		}

		// Non GameCenter sign out system call, GC handles it through the ServerSmashCallback
		if( Social.localUser.authenticated )
		{
			((PlayGamesPlatform) Social.Active).SignOut();
		}
	}

	/// <summary>
	/// Attached to the account button only in DLUIS_CONTINUE_SAVE; opens the create-account screen
	/// with the mediator.
	/// </summary>
	private void HandleSaveClick(GameObject go)
	{
		GameObject buildCrossPlatformAccountScreen = _uiStateManager.InstantiateUI("CreateCrossPlatformAccount", _mediator, false);
		_uiStateManager.ShowUI(buildCrossPlatformAccountScreen);
		_signinScreenShown = true;
	}

	/// <summary>
	/// Popup mode ends only when the hidden UI leaves nothing on top. The forced SetUIState then
	/// turns back on the controls SetUIVisibleForPopup switched off, and because no popup is open
	/// it slides the background to the state's target.
	/// </summary>
	private void HandleOnUIHidden(string resourceId, string uiOnTopResourceId)
	{
		if (string.IsNullOrEmpty(uiOnTopResourceId))
		{
			_isPopupOpen = false;
			SetUIState(_state, true);
		}
	}

	/// <summary>
	/// Only the first shown UI enters popup mode; UIs stacked on it are ignored. The order matters:
	/// SetUIState runs with _isPopupOpen already true, so it leaves the footers and background
	/// alone. SetUIVisibleForPopup then hides the controls it just enabled, and the background goes
	/// fullscreen behind the popup.
	/// </summary>
	private void HandleOnUIShown(string resourceId)
	{
		if (!_isPopupOpen)
		{
			_isPopupOpen = true;
			SetUIState(_state, true);
			SetUIVisibleForPopup(resourceId);
			SetBackgroundState(DynamicLoadingBackgroundState.FULLSCREEN);
		}
	}

	/// <summary>
	/// Unhooks the static events so they no longer call into this destroyed view.
	/// </summary>
	protected override void OnDestroy()
	{
		UIStateManagerEvents.OnUIShownDelegate -= HandleOnUIShown;
		UIStateManagerEvents.OnUIHiddenDelegate -= HandleOnUIHidden;
		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= HandleScreenSizeChange;
		Belvevik.Kotr.Events.Startup.OnRequestToLoadGameDelegate -= LoadSettlement;
		base.OnDestroy();
	}

	/// <summary>
	/// The event's screen info is ignored, and Screen is read again instead.
	/// </summary>
	private void HandleScreenSizeChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo)
	{
		UpdateSizesAndPositions(Screen.width,Screen.height);
	}

	/// <summary>
	/// Hides the account button, error text, interaction group, progress bar and logo. It shows the
	/// sign-in footer for SignIntoCrossPlatformAccount and the save instructions for
	/// CreateCrossPlatformAccount. Any other resource id gets neither footer.
	/// </summary>
	private void SetUIVisibleForPopup(string resourceId)
	{
		_accountButton.gameObject.SetActive(false);
		_errorTextDisplay.gameObject.SetActive(false);
		_interactionHolder.SetActive(false);
		_progressBarHolder.SetActive(false);

		bool signinScreenShown = resourceId == "SignIntoCrossPlatformAccount";
		bool createWarningScreenShown = resourceId == "CreateCrossPlatformAccount";

		_digitLogo.SetActive(false);
		_signinFooter.SetActive(signinScreenShown);
		_saveInstructionsFooter.SetActive(createWarningScreenShown);
	}

	/// <summary>
	/// Sizes are in screen pixels. The footer offset comes from three height bands: a height of 600
	/// gives 140, 700 gives 160 and 1080 gives 180. The fullscreen target is height plus 14, so
	/// 1080 gives y 1094.
	/// </summary>
	private void UpdateSizesAndPositions(int newScreenWidth, int newScreenHeight)
	{
		// Needs a UIRoot in the scene. The full-screen blockers are sized in pixels times its
		// active scale.
		float scale = GameObject.FindObjectOfType<UIRoot>().activeScale;
		ClientSingleton.Instance.UIStateManager.SetFullScreenBlockers(newScreenWidth*scale, newScreenHeight*scale);

		int buttonVerticalOffset;
		if(newScreenHeight < 640)
		{
			buttonVerticalOffset = 140;
		}
		else if(newScreenHeight < 768)
		{
			buttonVerticalOffset = 160;
		}
		else
		{
			buttonVerticalOffset = 180;
		}
		// The sprite is 20 wider and 114 taller than the screen, so 1920x1080 gives 1940x1194.
		_bottomBackgroundSprite.width = 20 + newScreenWidth;
		_bottomBackgroundSprite.height = newScreenHeight + 114;
		_tweenToFullscreen.to = new Vector3(0,newScreenHeight + 14);
		_tweenOnScreen.to = new Vector3(0,buttonVerticalOffset);
		// The fullscreen tween starts at the footer offset, so going from FOOTER to FULLSCREEN
		// continues from where the footer rests.
		_tweenToFullscreen.from = new Vector3(0,buttonVerticalOffset);
		_tweenToFullscreen.to = new Vector3(0, newScreenHeight + 14);
		_tweenFullscreenFromClosed.to = new Vector3(0, newScreenHeight + 14);
	}

	/// <summary>
	/// Clicks in any other state are ignored.
	/// </summary>
	private void HandleProgressClick(GameObject go)
	{
		if( _state == DynamicLoadingUIState.DLUIS_CONTINUE_SAVE )
		{
			HandleContinueClick(go);
		}
	}

	/// <summary>
	/// Only raises the blackboard flag; what follows is decided by the mediator.
	/// </summary>
	private void HandleContinueClick(GameObject go)
	{
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_continue_clicked", null, true);
	}

	/// <summary>
	/// The main interaction button raises load_new_clicked whatever label SetUIState gave it,
	/// including the continue labels.
	/// </summary>
	private void HandleNewGameClick(GameObject go)
	{
		(_mediator as DynamicLoadingNGUIMediator).SetBlackboardValue("load_new_clicked", null, true);
	}

	/// <summary>
	/// The mediator is told about the reset before the scene reloads.
	/// </summary>
	private void HandleReset(GameObject go)
	{
		(_mediator as DynamicLoadingNGUIMediator).ResetSceneCalled();
	    ClientSingleton.Instance.TransitionManager.ReloadCurrentScene();
	}

	//Handle the call from the mediator only
	public void SetErrorValues(DynamicLoadingNGUIMediator.LoadLoginErrorArea area, DownloadIssueType type, int subType, string message)
	{
		string composedString = string.Empty;
		if (type != DownloadIssueType.offline)
		{
			switch(area)
			{
			case DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_VERSION:
				// No interaction here. Pretty easy.
				composedString = L10NUtils.Localize("download_error_version");
				break;
			case DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_BUNDLES:
				// No real interaction here. Also easy.
				composedString = L10NUtils.Localize("download_error_asset_failed");
				break;
			case DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION:
			case DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_LOGIN:
				composedString = L10NUtils.Localize("login_error_all");
				break;
			}	
			composedString = string.Format(composedString, GetSupportCode(area,type,subType,message));
		}
		else
		{
			composedString = L10NUtils.Localize("download_error_offline");
		}
		_errorTextDisplay.text = composedString;
	}

	/// <summary>
	/// Joins a three-digit area, a three-digit type, the subtype and the message. For example, area
	/// value 2, type 5, subtype 17 and message "x" give "002005:17\nx\n". Debug builds append the
	/// enum names joined by "::".
	/// </summary>
	private string GetSupportCode(DynamicLoadingNGUIMediator.LoadLoginErrorArea area, DownloadIssueType type, int subType, string message)
	{
		string areaTypeString = string.Empty;
		if (ClientSingleton.Instance.GameConfig.IsDebug)
		{
			areaTypeString = area.ToString() + "::" + type.ToString();
		}
		return string.Format("{0}{1}:{2}\n{3}\n{4}", ((int)area).ToString("D3"), ((int)type).ToString("D3"), subType.ToString(), message, areaTypeString);
	}
	/// <summary>
	/// Coroutine that hides the status label while its text still equals the raw key. It
	/// re-localizes every 0.1 seconds and shows the label again once the text differs.
	/// </summary>
	IEnumerator CheckWebLocalisation()
	{
		_statusLabel.enabled = false;
		while (_statusLabel.text == _locaKey)
		{
			yield return new WaitForSeconds(0.1f);
			_statusLabel.text = L10NUtils.Localize(_locaKey);
		}
		
		_statusLabel.enabled = true;
	}

	//The mediator calls this to communicate a state change.
	//This sets all the appropriate visual aspects
	public void SetUIState(DynamicLoadingUIState state, bool force)
	{
		if (_state != state || force)
		{
			_state = state;

			_errorButtonHolder.SetActive(_state == DynamicLoadingUIState.DLUIS_ERROR);
			_errorGroup.SetActive(_state == DynamicLoadingUIState.DLUIS_ERROR);
			// The progress bar is shown only for the three waiting states.
			_progressBarHolder.SetActive(_state == DynamicLoadingUIState.DLUIS_ASSET_LOADING
				                                || _state == DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT
				                                || _state == DynamicLoadingUIState.DLUIS_LOGGING_IN);

			_interactionHolder.SetActive(_state == DynamicLoadingUIState.DLUIS_CONTINUE_SAVE || _state == DynamicLoadingUIState.DLUIS_CONTINUE_SIGN_OUT || _state == DynamicLoadingUIState.DLUIS_NEW_ACCOUNT);
			// The account name row is updated only while the interaction group is active, so in
			// other states it keeps its last setting.
			if( _interactionHolder.activeSelf )
			{
				_accountNameHolder.SetActive(_state == DynamicLoadingUIState.DLUIS_CONTINUE_SAVE ||
				                             _state == DynamicLoadingUIState.DLUIS_CONTINUE_SIGN_OUT);
			}

			// The sign-in button and website link are always hidden while a popup is open.
			_signinButton.gameObject.SetActive(!_isPopupOpen && _state == DynamicLoadingUIState.DLUIS_CONTINUE_SAVE);
			var isMobilePlatform = Application.isMobilePlatform;
			_websiteLink.gameObject.SetActive(!_isPopupOpen && (isMobilePlatform &&
			                                  (_state == DynamicLoadingUIState.DLUIS_CONTINUE_SAVE ||
			                                   _state == DynamicLoadingUIState.DLUIS_CONTINUE_SIGN_OUT ||
			                                   _state == DynamicLoadingUIState.DLUIS_NEW_ACCOUNT)));
			// Account management stays visible in the error state on every platform, but the
			// account button inside it is hidden there.
			_accountManangementHolder.SetActive(_state == DynamicLoadingUIState.DLUIS_ERROR || (isMobilePlatform && (_state == DynamicLoadingUIState.DLUIS_CONTINUE_SAVE || 
			                                    _state == DynamicLoadingUIState.DLUIS_CONTINUE_SIGN_OUT ||
												_state == DynamicLoadingUIState.DLUIS_NEW_ACCOUNT)));
			_accountButton.gameObject.SetActive(!(_state == DynamicLoadingUIState.DLUIS_ERROR));

			// While a popup is open the footers and logo belong to SetUIVisibleForPopup and are
			// left alone here.
			if(!_isPopupOpen)
			{
				_saveInstructionsFooter.SetActive(isMobilePlatform && _state == DynamicLoadingUIState.DLUIS_CONTINUE_SAVE);
				_digitLogo.SetActive(isMobilePlatform && (_state == DynamicLoadingUIState.DLUIS_CONTINUE_SIGN_OUT ||
				                                          _state == DynamicLoadingUIState.DLUIS_NEW_ACCOUNT));
				_signinFooter.SetActive(false);
			}

			switch (_state)
			{
			case DynamicLoadingUIState.DLUIS_ASSET_LOADING:
				_statusLabel.text = L10NUtils.Localize ("dynamic_loading_assets_label");
				// Kept so CheckWebLocalisation can detect an unresolved key.
				_locaKey = "dynamic_loading_assets_label";
				_stateToReturnToFromPopup = DynamicLoadingBackgroundState.HIDDEN;
				break;
			case DynamicLoadingUIState.DLUIS_FINDING_ACCOUNT:
				_statusLabel.text = L10NUtils.Localize ("processing");
				_locaKey = "processing";
				_stateToReturnToFromPopup = DynamicLoadingBackgroundState.HIDDEN;
				break;
			case DynamicLoadingUIState.DLUIS_LOGGING_IN:
				_statusLabel.text = L10NUtils.Localize("login_progress_01");
				_locaKey = "login_progress_01";
				_stateToReturnToFromPopup = DynamicLoadingBackgroundState.HIDDEN;
				break;
			case DynamicLoadingUIState.DLUIS_CONTINUE_SAVE:
				_mainInteractionButtonLabel.text = L10NUtils.Localize("register_continue_button");
				_accountButtonLabel.text = L10NUtils.Localize("login_save_button");
				_mainInteractionButton.normalSprite = "button_green_normal";
				_mainInteractionButton.hoverSprite = _mainInteractionButton.pressedSprite = "button_green_hover";
				_mainInteractionButton.UpdateImage();
				_accountButton.normalSprite = "button_CTA_blue_normal";
				_accountButton.hoverSprite = _accountButton.pressedSprite = "button_CTA_blue_hover";
				_accountButton.UpdateImage();
				// Removing all three account-button handlers before adding one leaves exactly one
				// attached: save here, sign out in DLUIS_CONTINUE_SIGN_OUT and sign in in
				// DLUIS_NEW_ACCOUNT.
				UIEventListener.Get(_accountButton.gameObject).onClick -= HandleSigninClick;
				UIEventListener.Get(_accountButton.gameObject).onClick -= HandleSignoutClick;
				UIEventListener.Get(_accountButton.gameObject).onClick -= HandleSaveClick;
				UIEventListener.Get(_accountButton.gameObject).onClick += HandleSaveClick;
				_stateToReturnToFromPopup = DynamicLoadingBackgroundState.FOOTER;
				break;
			case DynamicLoadingUIState.DLUIS_CONTINUE_SIGN_OUT:
				_mainInteractionButtonLabel.text = L10NUtils.Localize("register_continue_button");
				_accountButtonLabel.text = L10NUtils.Localize("sign_out_button");
				_mainInteractionButton.normalSprite = "button_CTA_green_normal";
				_mainInteractionButton.hoverSprite = _mainInteractionButton.pressedSprite = "button_CTA_green_hover";
				_mainInteractionButton.UpdateImage();
				_accountButton.normalSprite = "button_navy_normal";
				_accountButton.hoverSprite = _accountButton.pressedSprite = "button_navy_hover";
				_accountButton.UpdateImage();
				UIEventListener.Get(_accountButton.gameObject).onClick -= HandleSigninClick;
				UIEventListener.Get(_accountButton.gameObject).onClick -= HandleSignoutClick;
				UIEventListener.Get(_accountButton.gameObject).onClick += HandleSignoutClick;
				UIEventListener.Get(_accountButton.gameObject).onClick -= HandleSaveClick;
				_stateToReturnToFromPopup = DynamicLoadingBackgroundState.FOOTER;
				break;
			case DynamicLoadingUIState.DLUIS_NEW_ACCOUNT:
				_mainInteractionButtonLabel.text = L10NUtils.Localize("adhoc_start_new_button");
				_accountButtonLabel.text = L10NUtils.Localize("sign_in_button");
				_mainInteractionButton.normalSprite = "button_CTA_green_normal";
				_mainInteractionButton.hoverSprite = _mainInteractionButton.pressedSprite = "button_CTA_green_hover";
				_mainInteractionButton.UpdateImage();
				_accountButton.normalSprite = "button_navy_normal";
				_accountButton.hoverSprite = _accountButton.pressedSprite = "button_navy_hover";
				_accountButton.UpdateImage();
				UIEventListener.Get(_accountButton.gameObject).onClick -= HandleSigninClick;
				UIEventListener.Get(_accountButton.gameObject).onClick += HandleSigninClick;
				UIEventListener.Get(_accountButton.gameObject).onClick -= HandleSignoutClick;
				UIEventListener.Get(_accountButton.gameObject).onClick -= HandleSaveClick;
				_stateToReturnToFromPopup = DynamicLoadingBackgroundState.FOOTER;
				break;
			// Error text comes from SetErrorValues, so only the background target is set here.
			case DynamicLoadingUIState.DLUIS_ERROR:
				_stateToReturnToFromPopup = DynamicLoadingBackgroundState.FOOTER;
				break;
			}
			// With a popup open the background stays fullscreen, and this target is applied when
			// HandleOnUIHidden forces the state again.
			if (!_isPopupOpen)
			{
				SetBackgroundState(_stateToReturnToFromPopup);
			}
		}
	}

	/// <summary>
	/// Each pair of positions uses one tween group: HIDDEN and FOOTER use _onScreenGroup, FOOTER
	/// and FULLSCREEN use _toFullscreenGroup, HIDDEN and FULLSCREEN use _fullscreenFromClosedGroup.
	/// True is passed when moving towards fullscreen, false for the way back. _currentState changes
	/// as soon as the tween is started.
	/// </summary>
	public void SetBackgroundState(DynamicLoadingBackgroundState newState)
	{
		if (newState != _currentState)
		{
			switch (newState)
			{
			case DynamicLoadingBackgroundState.FULLSCREEN:
				if (_currentState == DynamicLoadingBackgroundState.HIDDEN)
				{
					_fullscreenFromClosedGroup.Play(true);
				}
				else if (_currentState == DynamicLoadingBackgroundState.FOOTER)
				{
					_toFullscreenGroup.Play(true);
				}
				break;
			case DynamicLoadingBackgroundState.FOOTER:
				if (_currentState == DynamicLoadingBackgroundState.FULLSCREEN)
				{
					_toFullscreenGroup.Play(false);
				}
				else if (_currentState == DynamicLoadingBackgroundState.HIDDEN)
				{
					_onScreenGroup.Play(true);
				}
				break;
			case DynamicLoadingBackgroundState.HIDDEN:
				if (_currentState == DynamicLoadingBackgroundState.FOOTER)
				{
					_onScreenGroup.Play(false);
				}
				else if (_currentState == DynamicLoadingBackgroundState.FULLSCREEN)
				{
					_fullscreenFromClosedGroup.Play(false);
				}
				break;
			}
			_currentState = newState;
		}
	}

	public void SetUsername(string newUsername)
	{
		_usernameLabel.text = newUsername;
	}

	/// <summary>
	/// Called through Startup.OnRequestToLoadGameDelegate, which Start subscribes.
	/// </summary>
	private void LoadSettlement()
	{
		ClientSingleton.Instance.TransitionManager.LoadScene("settlement", true);
	}

	/// <summary>
	/// Progress is a fraction that is truncated for the label, so 0.456 shows "45%".
	/// </summary>
	public void ProgressUpdate(float progress)
	{
		_progressBar.Progress = progress;
		_progressCompleteLabel.text = ((int)(progress * 100)).ToString() + "%";
	}

	/// <summary>
	/// Unchanged requests are skipped; the bar starts orange.
	/// </summary>
	public void SetProgressBarState(DynamicLoadingProgressBarState state)
	{
		if (_progressBarState != state)
		{
			_progressBarState = state;
			switch (_progressBarState)
			{
			case DynamicLoadingProgressBarState.DLPBS_BLUE:
				_progressBar.ProgressSprite = _blueProgressBar;
				break;
			case DynamicLoadingProgressBarState.DLPBS_ORANGE:
				_progressBar.ProgressSprite = _orangeProgressBar;
				break;
			}
		}
	}
}
