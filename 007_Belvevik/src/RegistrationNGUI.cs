/*
 * This drives the registration form. Submit first dismisses the error panel, then requires a
 * non-empty email, a username that is neither empty nor all-whitespace, a checked terms toggle,
 * and passwords accepted by PasswordStrength. It raises OnRegisterClicked only when all of these
 * hold. Selecting the email or username field clears error styling and hides the panel. Terms and
 * Reg swap the terms and registration panels with 0.2-second tweens, and GoLogin raises
 * OnGotoLoginClicked.
 */
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class RegistrationNGUI : MonoBehaviour {
	public delegate void RegisterClickedDelegate(GameObject go);

	public GameObject _spinnerGroup;
	public GameObject _progressbarGO;
	public UIInput _username;
	public UIInput _email;
	public UIInput _password;
	public UIInput _confirmedPassword;
	public UILabel _terms;
	public UIImageButton _submitButton;
	public AttentionAreaSlideOut _errorPanel;
	public UILabel _errorLabel;
	public PasswordStrength _strengthChecker;

	private enum ErrorStringKeys {
		PasswordLengthShort,
		PasswordInvalid,
		EmailInvalid,
		UsernameBlank,
		TermsNotAccepted
	}

	private RegisterClickedDelegate OnRegisterClickedDelegate;
	public event RegisterClickedDelegate OnRegisterClicked {
		add {
			// The handler is removed before being added, so it is never registered twice.
			OnRegisterClickedDelegate -= value;
			OnRegisterClickedDelegate += value;
		}
		remove {
			OnRegisterClickedDelegate -= value;
		}
	}

	private RegisterClickedDelegate OnGotoLoginClickedDelegate;
	public event RegisterClickedDelegate OnGotoLoginClicked {
		add {
			OnGotoLoginClickedDelegate -= value;
			OnGotoLoginClickedDelegate += value;
		}
		remove {
			OnGotoLoginClickedDelegate -= value;
		}
	}

	public GameObject _termsPanel;
	public GameObject _regPanel;
	/// <summary>
	/// These are local positions used as tween targets. By default the registration panel moves 480
	/// units left, and the terms panel moves between 1080 and 200.
	/// </summary>
	public Vector3 _regOnScreen = new Vector3(0, 22, 0);
	public Vector3 _regOffScreen = new Vector3(-480, 22, 0);
	public Vector3 _termsOnScreen = new Vector3(200, 22, 0);
	public Vector3 _termsOffScreen = new Vector3(1080, 22, 0);


	public string Username {
		get {
			return _username.label.text;
		}
	}

	public string Email {
		get {
			return _email.label.text;
		}
	}

	public string Password {
		get {
			return _password.label.text;
		}
	}
	
	void Start () {
		ShowSpinner(false);
		
		// This sets the initial bar and prompt for whatever text the fields start with.
		_strengthChecker.CheckPasswordsOk(_password.text, _confirmedPassword.text);
	}

	void OnEnable () {
		AddDelegates();
	}

	void OnDisable () {
		RemoveDelegates();
	}

	private void AddDelegates() {
		_email.onSubmit += OnSubmitEmail;
		_email.onSelect += OnSelectEmail;

		_username.onSelect += OnSelectUsername;
	}

	private void RemoveDelegates() {
		// This unsubscribes the same handlers that OnEnable adds, so re-enabling the component
		// does not stack them.
		_email.onSubmit -= OnSubmitEmail;
		_email.onSelect -= OnSelectEmail;

		_username.onSelect -= OnSelectUsername;
	}

	public void OnSelectEmail (string email) {
		_email.label.ResetFromError();
		_errorPanel.DismissPanel();
	}
	
	public void OnSelectUsername (string username) {
		_username.label.ResetFromError();
		_errorPanel.DismissPanel();
	}

	public void OnSubmitEmail (string email) {
		CheckEmailOk();
	}

	public bool CheckEmailOk(bool handleNow = true) {
		// Only emptiness is checked here; the address format is not tested.
		bool emailOk = !string.IsNullOrEmpty(_email.text);
		
		return emailOk;
	}

	public bool CheckPasswordsOk () {
		return _strengthChecker.CheckPasswordsOk(_password.text, _confirmedPassword.text);
	}

	public void Submit () {
		_errorPanel.DismissPanel();
	        
		bool canSubmit = CheckEmailOk(handleNow:false);
		
	    canSubmit &= CheckUsernameFormat();

		// The toggle is looked up two levels above the terms label. If that hierarchy changes,
		// GetComponent returns null and reading isChecked throws.
		UIToggle terms = _terms.transform.parent.parent.gameObject.GetComponent<UIToggle>();
		canSubmit &= terms.isChecked;
		
		// The password check runs even when the other checks have failed, so the strength display
		// still refreshes.
		bool passwordCanSubmit = _strengthChecker.CheckPasswordsOk(_password.text, _confirmedPassword.text);
		
		if(passwordCanSubmit==false || canSubmit == false) {
			return;
		}
		
		if(OnRegisterClickedDelegate != null) {
			OnRegisterClickedDelegate(this.gameObject);
		}
	}
	
	public bool CheckUsernameFormat() {
	    // Unlike the login form, this check does not compare the text against a localized
	    // placeholder.
	    return _username.text.Length > 0 && CrossPlatformRegEx.Matches(_username.text, CrossPlatformRegEx.ALLWHITESPACE_REGEX, true) == false;
	    
    }
	
	public void Terms () {	
		TweenPosition.Begin(_termsPanel, 0.2f, _termsOnScreen);
		TweenPosition.Begin(_regPanel, 0.2f, _regOffScreen);	
	}

	public void Reg () {		
		TweenPosition.Begin(_termsPanel, 0.2f, _termsOffScreen);
		TweenPosition.Begin(_regPanel, 0.2f, _regOnScreen);
	}
	
	public void ShowSpinner(bool active) {
		NGUITools.SetActive(_spinnerGroup, active);
	}
	
	public void GoLogin () {
		if(OnGotoLoginClickedDelegate != null) {
			OnGotoLoginClickedDelegate(this.gameObject);
		}
	}

	public void Error(string error) {
		_errorLabel.text = error;
		_errorPanel.RevealPanel();
	}
}
