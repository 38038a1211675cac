using UnityEngine;
using System;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Service;
using static Belvevik.Kotr.Events.Startup;

/// <summary>
/// Class LoginLinkAccountWithSocialScreen.
/// </summary>
public class LoginLinkAccountWithSocialScreen : MediatedUi, IUIManaged 
{
	/// <summary>
	/// Enum State
	/// </summary>
	public enum State
	{
		/// <summary>
		/// The none
		/// </summary>
		NONE,
		/// <summary>
		/// The processing
		/// </summary>
		PROCESSING,
		/// <summary>
		/// The prelinked account
		/// </summary>
		PRELINKED_ACCOUNT,
		/// <summary>
		/// The unlinked account
		/// </summary>
		UNLINKED_ACCOUNT
	}
	
	/// <summary>
	/// The platformid
	/// </summary>
	private const string PLATFORMID = "google";

	

	/* TITLE */
	/// <summary>
	/// The title
	/// </summary>
	[SerializeField]
	private UILabel _title;
	
	/// <summary>
	/// The subtitle
	/// </summary>
	[SerializeField]
	private UILabel _subTitle;
	
	/* TWO OPTIONS */
	/// <summary>
	/// The two options holder
	/// </summary>
	[SerializeField]
	private GameObject _twoOptionsHolder;

	/// <summary>
	/// The device account sub label
	/// </summary>
	[SerializeField]
	private UILabel _deviceAccountSubLabel;

	/// <summary>
	/// The device account button
	/// </summary>
	[SerializeField]
	private UIImageButton _deviceAccountButton;
	
	/// <summary>
	/// The device account name label
	/// </summary>
	[SerializeField]
	private UILabel _deviceAccountNameLabel;

	/// <summary>
	/// The continue social account title
	/// </summary>
	[SerializeField]
	private UILabel _continueSocialAccountTitle;

	/// <summary>
	/// The continue social account label
	/// </summary>
	[SerializeField]
	private UILabel _continueSocialAccountLabel;

	/// <summary>
	/// The continue social account button
	/// </summary>
	[SerializeField]
	private UIImageButton _continueSocialAccountButton;

	/// <summary>
	/// The continue social account button label
	/// </summary>
	[SerializeField]
	private UILabel _continueSocialAccountButtonLabel;
	
	/// <summary>
	/// The continue social account name label
	/// </summary>
	[SerializeField]
	private UILabel _continueSocialAccountNameLabel;
	
	/* THREE OPTIONS */
	/// <summary>
	/// The three options holder
	/// </summary>
	[SerializeField]
	private GameObject _threeOptionsHolder;
	
	/// <summary>
	/// The do not link label
	/// </summary>
	[SerializeField]
	private UILabel _doNotLinkLabel;

	/// <summary>
	/// The do not link sub label
	/// </summary>
	[SerializeField]
	private UILabel _doNotLinkSubLabel;

	/// <summary>
	/// The do not link button
	/// </summary>
	[SerializeField]
	private UIImageButton _doNotLinkButton;
	
	/// <summary>
	/// The do not link name label
	/// </summary>
	[SerializeField]
	private UILabel _doNotLinkNameLabel;
	
	/// <summary>
	/// The link account label
	/// </summary>
	[SerializeField]
	private UILabel _linkAccountLabel;

	/// <summary>
	/// The link account sub label
	/// </summary>
	[SerializeField]
	private UILabel _linkAccountSubLabel;

	/// <summary>
	/// The link account button
	/// </summary>
	[SerializeField]
	private UIImageButton _linkAccountButton;
	
	/// <summary>
	/// The link account name label
	/// </summary>
	[SerializeField]
	private UILabel _linkAccountNameLabel;

	/// <summary>
	/// The start new label
	/// </summary>
	[SerializeField]
	private UILabel _startNewLabel;
	
	/// <summary>
	/// The start new sub label
	/// </summary>
	[SerializeField]
	private UILabel _startNewSubLabel;

	/// <summary>
	/// The start new button
	/// </summary>
	[SerializeField]
	private UIImageButton _startNewButton;

	
	/* PROCESSING */
	/// <summary>
	/// The processing holder
	/// </summary>
	[SerializeField]
	private GameObject _processingHolder;
	
	/// <summary>
	/// The state
	/// </summary>
	private State _state = State.NONE;
	
	/// <summary>
	/// The behaviour tree manager
	/// </summary>
	private DynamicLoadingNGUIMediator _behaviourTreeManager;

	/// <summary>
	/// The state manager
	/// </summary>
	private IUIStateManager _stateManager;
	
	/// <summary>
	/// The ad hoc identifier to link
	/// </summary>
	private string _adHocIdToLink = string.Empty;
    
	/// <summary>
	/// Awokens this instance.
	/// </summary>
	protected override void Awoken()
	{
		// The base setup must run before any handlers are wired, since the buttons below are
		// hooked up only once, here, for the life of this object.
		base.Awoken();

		/* TWO OPTIONS */
		/* Device Account Button */
		_deviceAccountSubLabel.text = L10NUtils.Localize("adhoc_choose_device_info_google");
		// The device button is forced visible; which option group shows is decided later by
		// SetState toggling the holders, not by the buttons themselves.
		_deviceAccountButton.gameObject.SetActive(true);
		UIEventListener.Get(_deviceAccountButton.gameObject).onClick += ContinueDeviceAccountClick;
		
		/* Google Account Button */
		_continueSocialAccountTitle.text = L10NUtils.Localize("adhoc_choose_google_title");
		_continueSocialAccountLabel.text = L10NUtils.Localize("adhoc_choose_google_text");
		_continueSocialAccountButtonLabel.text = L10NUtils.Localize("adhoc_choose_google_button");
		UIEventListener.Get(_continueSocialAccountButton.gameObject).onClick += ContinueSocialAccount;
		
		/* THREE OPTIONS */
		/* Do Not Link Account Button */
		_doNotLinkLabel.text = L10NUtils.Localize("adhoc_do_not_link_text_google");
		// The "do not link" option reuses the device-account info text, so both the two-option and
		// three-option layouts describe the device game the same way.
		_doNotLinkSubLabel.text = L10NUtils.Localize("adhoc_choose_device_info_google");
		UIEventListener.Get(_doNotLinkButton.gameObject).onClick += DoNotLinkAccount;

		/* Link Account Button */
		_linkAccountLabel.text = L10NUtils.Localize("adhoc_link_text_google");
		_linkAccountSubLabel.text = L10NUtils.Localize("adhoc_link_button_info_google");
		UIEventListener.Get(_linkAccountButton.gameObject).onClick += LinkAccount;

		/* Start New Button */
		_startNewLabel.text = L10NUtils.Localize("adhoc_start_new_text_google");
		_startNewSubLabel.text = L10NUtils.Localize("adhoc_start_new_button_info_google");
		UIEventListener.Get(_startNewButton.gameObject).onClick += StartNewGame;
	}

	/// <summary>
	/// Continues the device account.
	/// </summary>
	/// <param name="go">The clicked object.</param>
	private void ContinueDeviceAccountClick(GameObject go)
	{
		ContinueDeviceAccount(true);
	}

	/// <summary>
	/// Continues the account.
	/// </summary>
	public void ContinueDeviceAccount(bool signOutOfSocial)
	{
		//Signout of social
		if (signOutOfSocial)
		{
			(_mediator as LoginLinkAccountWithSocialScreenMediator).SignOutOfGoogle();
		}
		
		// These four blackboard flags tell the startup behaviour tree that account selection and
		// both interactive phases are finished and that an existing master session should be
		// loaded; the tree waits on them to continue.
		_behaviourTreeManager.SetBlackboardValue("load_account_selected", null, true);
        _behaviourTreeManager.SetBlackboardValue("load_pre_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_has_master_session", null, true);
		// Account updates return to normal behaviour once a choice is made; every exit path from
		// this screen sets this the same way.
		_behaviourTreeManager.GetAccountsService().SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);

		// Close also resets the dummy account through the mediator, so it must come after the
		// flags are set.
		Close();
	}

/// <summary>
	/// Continues the social account.
	/// </summary>
	/// <param name="go">The clicked object.</param>
	private void ContinueSocialAccount(GameObject go)
	{
		(_mediator as LoginLinkAccountWithSocialScreenMediator).MoveDummyAccountToLiveAccount();
		// Same completion flags as the device path, with a master session expected because the
		// social account's existing game is kept.
		_behaviourTreeManager.SetBlackboardValue("load_account_selected", null, true);
        _behaviourTreeManager.SetBlackboardValue("load_pre_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_has_master_session", null, true);
		_behaviourTreeManager.GetAccountsService().SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);

		// Looks up stored credentials by the signed-in Google user id; when none match, nothing is
		// made default or saved and the screen still closes.
		DynamicLoadingNGUIMediator.AdHocCredentialsItem adHocCredential = _behaviourTreeManager.GetCredentialsItemFromSocialId(Social.localUser.id);
        
		if (adHocCredential != null)
		{
			// Making this entry the default is only lasting once it is written to PlayerPrefs on
			// the next line.
			_behaviourTreeManager.SetCredentialsItemAsDefault(adHocCredential);
		
			//Persist the Ad Hoc Credentials in PlayerPrefs
			_behaviourTreeManager.SaveAdHocCredentialsToPlayerPrefs();
		}
       
        // Close runs whether or not a matching credential was found.
        Close();
	}
	
	/// <summary>
	/// Dos the not link account.
	/// </summary>
	/// <param name="go">The clicked object.</param>
	private void DoNotLinkAccount(GameObject go)
	{
		(_mediator as LoginLinkAccountWithSocialScreenMediator).SignOutOfGoogle();
		// Declining to link signs out of Google first, then continues with the device game exactly
		// as the device-account button does.
		_behaviourTreeManager.SetBlackboardValue("load_account_selected", null, true);
        _behaviourTreeManager.SetBlackboardValue("load_pre_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_has_master_session", null, true);
		_behaviourTreeManager.GetAccountsService().SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);

		Close();
	}
	
	/// <summary>
	/// Links the account.
	/// </summary>
	/// <param name="go">The clicked object.</param>
	private void LinkAccount(GameObject go)
	{
		// The device account's name is captured before the link request starts, because
		// LinkAccountCompleted later needs it to find the credential entry to tag with the social
		// id.
		_adHocIdToLink = _behaviourTreeManager.AccountInfo.ExtraUserName;
		
		(_mediator as LoginLinkAccountWithSocialScreenMediator).TriggerLinkAccount();
		
		// The option panels are hidden while the link request runs; the screen only leaves this
		// state through LinkAccountCompleted, NotifyError or another SetState call.
		SetState(State.PROCESSING);
	}

	/// <summary>
	/// Links the account completed.
	/// </summary>
	public void LinkAccountCompleted()
	{
		// The flags are set before the credential lookup, so startup proceeds even when the lookup
		// below finds nothing.
		_behaviourTreeManager.SetBlackboardValue("load_account_selected", null, true);
        _behaviourTreeManager.SetBlackboardValue("load_pre_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_has_master_session", null, true);
		_behaviourTreeManager.GetAccountsService().SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);

		// Finds the entry by the id saved in LinkAccount; if it is null the screen stays open in
		// the processing state.
		DynamicLoadingNGUIMediator.AdHocCredentialsItem adHocCredential = _behaviourTreeManager.GetCredentialsItemFromAdHocId(_adHocIdToLink);
		
		if (adHocCredential != null)
		{
			// Attaching the Google user id to the device credential is what makes this the link;
			// later lookups by social id will then find this entry.
			adHocCredential.SocialID = Social.localUser.id;
			
			_behaviourTreeManager.SetCredentialsItemAsDefault(adHocCredential);
			
			//Persist the Ad Hoc Credentials in PlayerPrefs
			_behaviourTreeManager.SaveAdHocCredentialsToPlayerPrefs();
        
			// Close is only reached when the credential was found and saved.
			Close();
       }
	}
	
	/// <summary>
	/// Starts the new game.
	/// </summary>
	/// <param name="go">The clicked object.</param>
	private void StartNewGame(GameObject go)
	{
		(_mediator as LoginLinkAccountWithSocialScreenMediator).MoveDummyAccountToLiveAccount();

		// Starting new differs from the other paths only in this flag: false tells the tree there
		// is no master session to load.
		_behaviourTreeManager.SetBlackboardValue("load_account_selected", null, true);
        _behaviourTreeManager.SetBlackboardValue("load_pre_interactive_done", null, true);
		_behaviourTreeManager.SetBlackboardValue("load_interactive_done", null, true);
		// False here, unlike every other exit, because a fresh game has no existing master
		// session.
		_behaviourTreeManager.SetBlackboardValue("load_has_master_session", null, false);
		_behaviourTreeManager.GetAccountsService().SetUpdateBehaviour(Belvevik.Kotr.Service.AccountsService.AccountsServiceUpdateBehaviour.LocalAccount);

		Close();
	}
	
	/// <summary>
	/// Sets the state.
	/// </summary>
	/// <param name="newState">The new state.</param>
	public void SetState(State newState, string deviceAccountName = "", string socialAccountName = "")
	{
		// Repeating the current state does nothing, so name labels passed with an unchanged state
		// are ignored.
		if (_state != newState)
		{
			_state = newState;
			
			switch(_state)
			{
			// Only one of the three holders is active in any state.
			case State.PROCESSING:
				_twoOptionsHolder.SetActive(false);
				_threeOptionsHolder.SetActive(false);
				_processingHolder.SetActive(true);
				
				_title.text = L10NUtils.Localize("processing");
				_subTitle.text = string.Empty;
				break;
			case State.PRELINKED_ACCOUNT:
				_processingHolder.SetActive(false);
				_twoOptionsHolder.SetActive(true);
				_threeOptionsHolder.SetActive(false);

				_title.text = L10NUtils.Localize("adhoc_choose_game_title");
				_subTitle.text = L10NUtils.Localize("adhoc_choose_game_text_google");
				
				// The name arguments default to empty strings, so a call without them blanks these
				// labels.
				_deviceAccountNameLabel.text = deviceAccountName;
				
				_continueSocialAccountNameLabel.text = socialAccountName;
				break;
			case State.UNLINKED_ACCOUNT:
				_processingHolder.SetActive(false);
				_twoOptionsHolder.SetActive(false);
				_threeOptionsHolder.SetActive(true);

				_title.text = L10NUtils.Localize("adhoc_link_game_title_google");
				_subTitle.text = L10NUtils.Localize("adhoc_choose_game_text_google");

				// In the three-option layout both the "do not link" and "link" choices show the
				// device account's name.
				_doNotLinkNameLabel.text = _linkAccountNameLabel.text = deviceAccountName;
				break;
			}
		}
	}
	
	/// <summary>
	/// Shows the game center error popup.
	/// </summary>
	public void ShowGameCenterErrorPopup()
	{
		// The error popup is shown only while this screen is up and no copy of the popup is
		// already showing, which prevents stacked duplicates.
		if(!_stateManager.IsShowing("GameCenterSigninErrorPopup") && _stateManager.IsShowing("LoginLinkAccountWithSocialScreen"))
		{
			GameObject go = _stateManager.InstantiateUI("GameCenterSigninErrorPopup", this);
			_stateManager.ShowUI(go);
		}
	}
	
	/// <summary>
	/// Closes this instance.
	/// </summary>
	public void Close()
	{
		(_mediator as LoginLinkAccountWithSocialScreenMediator).ResetDummyAccount();
		_stateManager.HideUI(gameObject);
	}

	/// <summary>
	/// Gets the credentials item from social identifier.
	/// </summary>
	/// <returns>The credentials item from social identifier.</returns>
	/// <param name="socialId">Social identifier.</param>
	public DynamicLoadingNGUIMediator.AdHocCredentialsItem GetCredentialsItemFromSocialId(string socialId)
	{
		// Passes straight through to the behaviour tree mediator.
		return _behaviourTreeManager.GetCredentialsItemFromSocialId(socialId);
	}
	
	/// <summary>
	/// Stores the ad hoc credentials as non default.
	/// </summary>
	/// <param name="socialId">Social identifier.</param>
	/// <param name="adHocId">Ad hoc identifier.</param>
	/// <param name="adHocPassword">Ad hoc password.</param>
	public void StoreAdHocCredentialsAsNonDefault(string socialId, string adHocId, string adHocPassword)
	{
		//Persist the Ad Hoc Credentials in PlayerPrefs
		_behaviourTreeManager.SaveAdHocCredentialsToPlayerPrefs();
	}
	
	/// <summary>
	/// Adds the social credentials to primary.
	/// </summary>
	/// <param name="socialId">Social identifier.</param>
	public void AddSocialCredentialsToPrimary(string socialId)
	{
		// Only a primary entry with no social id yet gets linked; an entry already tied to an id
		// is left unchanged and nothing is saved.
		DynamicLoadingNGUIMediator.AdHocCredentialsItem adHocCredential = _behaviourTreeManager.GetPrimaryCredentials();

		if (adHocCredential != null && string.IsNullOrEmpty(adHocCredential.SocialID))
		{
			//Primary Ad Hoc account is not linked with a social ID so let's link it now
			adHocCredential.SocialID = socialId;
		
			//Persist the Ad Hoc Credentials in PlayerPrefs
			_behaviourTreeManager.SaveAdHocCredentialsToPlayerPrefs();
		}
	}

 	/// <summary>
	/// Notifies the error.
	/// </summary>
	/// <param name="code">Code.</param>
	/// <param name="msg">Message.</param>
	/// <param name="errorType">Error type.</param>
	public void NotifyError(int code, string msg, DownloadIssueType errorType)
	{
		// The error details are written before load_error_occured so the tree sees a complete
		// error record when the flag turns true.
		_behaviourTreeManager.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
		_behaviourTreeManager.SetBlackboardValue("load_error_type", null, errorType);
		_behaviourTreeManager.SetBlackboardValue("load_error_subtype", null, code);
		_behaviourTreeManager.SetBlackboardValue("load_error_message", null, msg);
		_behaviourTreeManager.SetBlackboardValue("load_error_occured", null, true);

		// The screen closes after any error, which also resets the dummy account.
		Close();
	}

	/// <summary>
	/// Initializes from cache.
	/// </summary>
	/// <param name="args">Arguments.</param>
	public void InitUIFromCache(params object[] args)
	{
		// Fields are reassigned on each reuse from the cache; args[0] must be the
		// DynamicLoadingNGUIMediator or the cast throws.
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		_behaviourTreeManager = (DynamicLoadingNGUIMediator)args[0];
		
		// The mediator is created once and kept across cache reuse until ReturnUIToCache removes
		// it.
		if (_mediator == null)
		{
			_mediator = new LoginLinkAccountWithSocialScreenMediator(this);
			// The update interval is set only when a new mediator is created.
			UpdateInterval = 0.1f;
		}
		
		// The state is reset to NONE so the next SetState always applies, even for the state the
		// screen last showed.
		_state = State.NONE;
	}

	/// <summary>
	/// Shows the user interface.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void ShowUI(OnAnimationCompleted callback)
	{
		// We can get here in the middle of the frame where the behaviour tree updated the default credentials,
		// but it did not update the UI state before we do, so just an extra little safeguard to make sure the
		// behaviour tree blackboard gets updated. (UI coding/structure wise it would check the current state and
		// update that, but a forced update should be fine).
		_behaviourTreeManager.ForceUIStateUpdate();

		// Every showing starts in the processing state until a caller picks the option layout.
		SetState(State.PROCESSING);
	}
	
	/// <summary>
	/// Hides the user interface.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void HideUI(OnAnimationCompleted callback)
	{
		// We can get here in the middle of the frame where the behaviour tree updated the default credentials,
		// but it did not update the UI state before we do, so just an extra little safeguard to make sure the
		// behaviour tree blackboard gets updated. (UI coding/structure wise it would check the current state and
		// update that, but a forced update should be fine)
		_behaviourTreeManager.ForceUIStateUpdate();
	}

	/// <summary>
	/// Returns the user interface to cache.
	/// </summary>
	public void ReturnUIToCache()
	{
		// Removing the mediator makes InitUIFromCache build a fresh one the next time this screen
		// is used.
		RemoveMediator();
	}
}
