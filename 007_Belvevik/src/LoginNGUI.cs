/*
 * This drives the login form. Start fills the username and password fields from PlayerPrefs, or
 * from localized defaults when nothing is saved. Submit validates both fields and raises
 * OnLoginClicked only when both pass, and StartNewGame raises OnNewGameClicked. The checks reject
 * text that is empty, matches the all-whitespace pattern, or equals the field's localized
 * placeholder. Error hides the progress bar and spinner and shows the message in the slide-out
 * error panel, and subscribers read the entered values through Username and Password.
 */
using System;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class LoginNGUI : MonoBehaviour {
	public delegate void LoginClickedDelegate(GameObject go);

	public GameObject _spinnerGroup;
	public UIInput _username;
	public UIInput _password;
	public UIImageButton _playButton;
	public UIImageButton _startNewGameButton;
	public UILabel _startNewGameLabel;
	public AttentionAreaSlideOut _errorPanel;
	public UILabel _errorLabel;
	public GameObject _holder;

	public GameObject _webPopup;
	public UIEventListener _webPopupRetryButton;

	public GameObject _progressbarGO;
	
	private string _lastUsedSessionId;
	
	public void OpenWebPage () {
		// This opens the password reset page under the configured game server URL.
		Application.OpenURL(ClientSingleton.Instance.GameConfig.GameServerUrl + "/password_reset");
	}

	public void OpenForums () {
		Application.OpenURL("https://forums.realm-game.example/");
	}

	private enum ErrorStringKeys {

		UsernameBlank,
		
		PasswordBlank,

	}

	public string Username {
		get {
			// This returns the label's displayed text rather than UIInput.text.
			return _username.label.text;
		}
	}
	
	public string Password {
		get {
			return _password.label.text;
		}
	}

	private LoginClickedDelegate OnLoginClickedDelegate;
	public event LoginClickedDelegate OnLoginClicked {
		add {
			// Removing the handler before adding it keeps it registered at most once, so
			// subscribing twice still fires it once. Removing a handler that is not present does
			// nothing.
			OnLoginClickedDelegate -= value;
			OnLoginClickedDelegate += value;
		}
		
		remove {
			OnLoginClickedDelegate -= value;
		}
	}

	private LoginClickedDelegate OnNewGameClickedDelegate;
	public event LoginClickedDelegate OnNewGameClicked {
		add {
			// This uses the same remove-then-add step, so a handler is never registered twice.
			OnNewGameClickedDelegate -= value;
			OnNewGameClickedDelegate += value;
		}
		
		remove {
			OnNewGameClickedDelegate -= value;
		}
	}

	void OnEnable () {
		AddDelegates();
	}

	void OnDisable () {
		RemoveDelegates();
	}

	private void AddDelegates() {
		_username.onSubmit += OnSubmitUsername;
		_password.onSubmit += OnSubmitPassword;
	}

	private void RemoveDelegates() {
	}
	
	public void OnSubmitUsername (string username) {
		CheckUsernameFormatOk();
	}	

	public void OnSubmitPassword (string password) {
		CheckPasswordFormatOk();
	}
	
	// Use this for initialization
	void Start () {
    bool isWebGl = true;

    //always on
		if(!isWebGl) {
			_holder.SetActive(false);
		}
		
		ShowSpinner(false);
		
		string defaultUsername = L10NUtils.Localize("login_username_default");
		string defaultPassword = L10NUtils.Localize("login_password_default");
		
		// Saved credentials are used when present. Otherwise the localized default strings appear
		// as placeholder text.
		string username = PlayerPrefs.GetString("username", defaultUsername);
		string password = PlayerPrefs.GetString("password", defaultPassword);
		
		// Masking turns on only when the stored password differs from the placeholder, so the
		// placeholder stays readable. For example, on first run the password equals the default
		// and is shown plainly.
		if(!defaultPassword.Equals(password)){
			_password.isPassword = true;
			_password.label.password = true;
		}
		
		_username.text = username;
		_password.text = password;
		//If not in debug mode, highide the new game button
    if (!ClientSingleton.Instance.GameConfig.IsDebug) { 
			// The new-game button and its label appear only when the game config is in debug mode.
			_startNewGameButton.gameObject.SetActive(false);
			_startNewGameLabel.gameObject.SetActive(false);
		}
	}
	
	public void StartNewGame () {
		if(OnNewGameClickedDelegate != null) {
			OnNewGameClickedDelegate(this.gameObject);
		}
	}

	private bool CheckUsernameFormatOk(bool illuminateMissingFields = true) {
		// The result depends only on CheckUsernameFormat applied to the input's current text.
		bool isValid = CheckUsernameFormat(_username.text);
		
		return isValid;
	}

	private bool CheckPasswordFormatOk(bool illuminateMissingFields = true) {
		bool isValid = CheckPasswordFormat(_password.text);
		
		return isValid;
	}
	
	public void Submit () {	
		// The &= operator does not short-circuit, so both checks always run.
		bool canSubmit = CheckUsernameFormatOk();
		
		canSubmit &= CheckPasswordFormatOk();
		
		// An invalid form returns here without showing any error message.
		if(canSubmit == false) {
			return;
		}
		
		if(OnLoginClickedDelegate != null) {
			OnLoginClickedDelegate(this.gameObject);
		}
	}

	/// <summary>
	/// The check rejects empty text, text matching ALLWHITESPACE_REGEX, and the localized
	/// placeholder. For example, "" fails, the default username string fails, and "ann" passes.
	/// </summary>
	private bool CheckUsernameFormat(string username) {
		if(username.Length > 0) {
			if(CrossPlatformRegEx.Matches(username, CrossPlatformRegEx.ALLWHITESPACE_REGEX, true) == false) {
				UILocalize usernameLocalization = _username.GetComponent<UILocalize>();
				// The placeholder comparison only happens when the field has a UILocalize
				// component. Without one, any non-whitespace text passes.
				if(usernameLocalization != null) {
					string defaultUsername = L10NUtils.Localize(usernameLocalization.key);
					if(username.Equals(defaultUsername)) {
						return false;
					}
				}
				return true;
			} 
		}
		return false;
	}

	/// <summary>
	/// This applies the same rules as CheckUsernameFormat, comparing against the password field's
	/// own UILocalize key.
	/// </summary>
	private bool CheckPasswordFormat(string password) {
		if(password.Length > 0) {
			if(CrossPlatformRegEx.Matches(password, CrossPlatformRegEx.ALLWHITESPACE_REGEX, true) == false) {
				UILocalize passwordLocalization = _password.GetComponent<UILocalize>();
				if(passwordLocalization != null) {
					string defaultPassword = L10NUtils.Localize(passwordLocalization.key);
					if(password.Equals(defaultPassword)) {
						return false;
					}
				}
				return true;
			} 
		}
		return false;
	}

	public void ActivateAccount () {
		// This loads the "terms" scene through the client's transition manager.
		ClientSingleton.Instance.TransitionManager.LoadScene("terms", true);
	}

	public void ShowSpinner(bool active) {
		NGUITools.SetActive(_spinnerGroup, active);
	}

	public void Error(String message) {
    bool isWebGL = true;

    // The progress bar is hidden before any other step.
    _progressbarGO.SetActive(false);

    if (isWebGL) {
			ShowSpinner(false);

			// The message appears only when both the label and the panel are assigned, and _holder
			// is reactivated so the form is visible again.
			if (_errorLabel != null && _errorPanel != null) {
				_errorLabel.text = message;
				_errorPanel.RevealPanel();

			    _holder.SetActive(true);
			}

		} else {
			_webPopup.SetActive(true);
		}
	}
}
