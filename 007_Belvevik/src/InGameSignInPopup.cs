/*
 * Popup that adds an email and password login to the current account. InitUIFromCache creates a
 * mediator, resets the inputs, shows the loading group and asks the mediator for the account's
 * auth methods. The reply switches to the verified or sign-in group. Submit runs client-side
 * checks and, if they pass, asks the mediator to link the login. The result returns through
 * NotifySuccess, NotifyRecoverableError or NotifyFatalError. Show and hide play one tween group
 * and hand it the caller's completion callback.
 */
using UnityEngine;
using System;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Core;
using Belvevik.StateManager.API;


public class InGameSignInPopup : MediatedUi, IUIManaged
{
	/// <summary>
	/// Each mode shows exactly one of the three groups; see SetMode.
	/// </summary>
	public enum SignInMode {LOADING, VERIFIED, SIGN_IN};
	/// <summary>
	/// Server failures the user can correct in place. The mediator maps four platform codes to
	/// these, and every other failure code goes to NotifyFatalError instead.
	/// </summary>
	public enum RecoverableErrorConditions {USERNAME_IN_USE, ACCOUNT_BANNED, INVALID_DATA, INVALID_EMAIL};

	[SerializeField]
	[Header("SignIn")]
	private GameObject _signInGroup;
	
	[SerializeField]
	private UIEventListener _closeButton;
	
	[SerializeField]
	private UIEventListener _submitButton;
	
	[SerializeField]
	private UIImageButton _submitImageButton;
	
	[SerializeField]
	private UIInput _emailInput;
	
	[SerializeField]
	private UIInput _passwordInput;
	
	[SerializeField]
	private UIInput _confirmPasswordInput;
	
	[SerializeField]
	private TweenGroup _showHideTween;
	
	[SerializeField]
	private UILabel _errorLabel;
	
	[SerializeField]
	[Header("Verified")]
	private GameObject _verifiedGroup;
	
	[SerializeField]
	private UIEventListener _verifiedButton;

	[SerializeField]
	[Header("Loading")]
	private GameObject _loadingGroup;
	
	private IUIStateManager _stateManager;
	private LanguageManager _languageManager;
	
	protected override void Awoken() 
	{
		base.Awoken();
		
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_languageManager = ClientSingleton.Instance.LanguageManager;
		
		// These placeholders also serve as the empty marker: validation treats an input whose text
		// equals its defaultText as blank.
		_emailInput.defaultText = L10NUtils.Localize("register_email_label");
		_passwordInput.defaultText = L10NUtils.Localize("register_password_label");
		_confirmPasswordInput.defaultText = L10NUtils.Localize("register_password_confirm_label");
		
		// Removing before adding keeps one subscription if Awoken runs again, so a click never
		// fires the handler twice.
		_closeButton.onClick -= OnCloseClick;
		_closeButton.onClick += OnCloseClick;
		
		// The verified group's button only closes the popup, like the close button.
		_verifiedButton.onClick -= OnCloseClick;
		_verifiedButton.onClick += OnCloseClick;
		
		_submitButton.onClick -= OnSaveClick;
		_submitButton.onClick += OnSaveClick;
	}

	private void ResetInputText()
	{
		_emailInput.ResetToDefaultText();
		_passwordInput.ResetToDefaultText();
		_confirmPasswordInput.ResetToDefaultText();
	}

	protected override void OnDestroy()
	{
		_closeButton.onClick -= OnCloseClick;
		_submitButton.onClick -= OnSaveClick;
		_verifiedButton.onClick -= OnCloseClick;
		base.OnDestroy();
	}
	
	private void OnCloseClick(GameObject go)
	{
		_stateManager.HideUI(gameObject);
	}

	private void OnSaveClick(GameObject go)
	{
		string errors = string.Empty;
		
		// errors is assigned on both paths and is empty on success, so the label line below also
		// clears any earlier message.
		if (CheckClientSideOK(out errors))
		{
			(_mediator as InGameSignInPopupMediator).AddCrossPlatformAuthMethod(_emailInput.text, _passwordInput.text, _languageManager.GetCurrentLanguageCode());
		}

		_errorLabel.text = errors;
	}

	private void SetMode(SignInMode mode)
	{
		_loadingGroup.SetActive (mode == SignInMode.LOADING);
		_verifiedGroup.SetActive (mode == SignInMode.VERIFIED);
		_signInGroup.SetActive (mode == SignInMode.SIGN_IN);
	}
	
	private void HandleOnConfirmPasswordSubmit(string inputString)
	{
		CheckShouldSubmitButtonBeGreen();
	}

	private void HandleOnPasswordSubmit(string inputString)
	{
		CheckShouldSubmitButtonBeGreen();
	}

	private void HandleOnEmailSubmit(string inputString)
	{
		CheckShouldSubmitButtonBeGreen();
	}

	private void CheckShouldSubmitButtonBeGreen()
	{
		bool shouldSubmitBeGreen;

		shouldSubmitBeGreen = ((_emailInput.text != _emailInput.defaultText) && (!string.IsNullOrEmpty(_emailInput.text)));
		
		if (shouldSubmitBeGreen)
		{
			shouldSubmitBeGreen = shouldSubmitBeGreen && ((_passwordInput.label.text != _passwordInput.defaultText) && (_confirmPasswordInput.label.text != _confirmPasswordInput.defaultText));
		}
		
		if (shouldSubmitBeGreen)
		{
			shouldSubmitBeGreen = shouldSubmitBeGreen && ((_passwordInput.label.text == _confirmPasswordInput.text));
		}

		if (shouldSubmitBeGreen)
		{
			_submitImageButton.normalSprite = "button_40px_green_normal";
			_submitImageButton.pressedSprite = "button_40px_green_pressed";
			_submitImageButton.hoverSprite = "button_40px_green_hover";
		}
		else
		{
			_submitImageButton.normalSprite = "button_40px_blue_normal";
			_submitImageButton.pressedSprite = "button_40px_blue_pressed";
			_submitImageButton.hoverSprite = "button_40px_blue_hover";
		}
		// Called after all three sprite names are set, so the button switches to the new set
		// together.
		_submitImageButton.UpdateImage();
	}
	
	/// <summary>
	/// Checks run in order and stop at the first failure, so errors holds one message. The order is
	/// placeholder email, empty email, placeholder password, placeholder confirm, then mismatch.
	/// For example, password abc with confirm abd gives register_password_nomatch.
	/// </summary>
	private bool CheckClientSideOK(out string errors)
	{
		errors = string.Empty;
		
		bool clientSideValidationsOK = (_emailInput.text != _emailInput.defaultText);
		if(!clientSideValidationsOK)
		{
			errors = L10NUtils.Localize("UsernameBlank");
		}
		else
		{
			clientSideValidationsOK = (!string.IsNullOrEmpty(_emailInput.text));
			if(!clientSideValidationsOK)
			{
				errors = L10NUtils.Localize("EmailInvalid");
			}
			else if(_passwordInput.text == _passwordInput.defaultText)
			{
				clientSideValidationsOK = false;
				errors = L10NUtils.Localize("PasswordBlank");
			}
			else if(_confirmPasswordInput.text == _confirmPasswordInput.defaultText)
			{
				clientSideValidationsOK = false;
				errors = L10NUtils.Localize("register_password_confirm");
			}
			else if(_confirmPasswordInput.text != _passwordInput.text)
			{
				clientSideValidationsOK = false;
				errors = L10NUtils.Localize("register_password_nomatch");
			}
		}
		
		return clientSideValidationsOK;
	}

	public void NotifyAccountCreatedSuccess ()
	{
		_stateManager.HideUI( gameObject );
	}

	public void NotifySuccess ()
	{
		// The validation popup is built with the entered address before this popup is hidden, and
		// is then shown in its place.
		GameObject emailValidationPopup = _stateManager.InstantiateUI ("InGameEmailValidationPopup", _emailInput.text);			
		_stateManager.HideUI (gameObject);
		_stateManager.ShowUI (emailValidationPopup);			
	}
	
	/// <summary>
	/// Only writes the localized message and leaves the popup open, so the user can edit and
	/// resubmit. INVALID_DATA shows the password-strength text.
	/// </summary>
	public void NotifyRecoverableError(RecoverableErrorConditions condition)
	{
		switch(condition)
		{
			case RecoverableErrorConditions.USERNAME_IN_USE:
			{
				_errorLabel.text = L10NUtils.Localize("UsernameTaken");
			}
			break;
			
			case RecoverableErrorConditions.ACCOUNT_BANNED:
			{
				_errorLabel.text = L10NUtils.Localize("banned_screen_desc");
			}
			break;
			
			case RecoverableErrorConditions.INVALID_DATA:
			{
				_errorLabel.text = L10NUtils.Localize("register_password_strength_short");
			}
			break;
			
			case RecoverableErrorConditions.INVALID_EMAIL:
			{
				_errorLabel.text = L10NUtils.Localize("EmailInvalid");
			}
			break;
		}
	}
	
	/// <summary>
	/// Code and message are not displayed; an unmapped server error just closes the popup.
	/// </summary>
	public void NotifyFatalError(int code, string msg)
	{
		_stateManager.HideUI(gameObject);
	}
	
	public void NotifyGetAuthMethodsSuccess(bool isSecuredCrossPlatform)
	{
		SetMode(isSecuredCrossPlatform ? SignInMode.VERIFIED : SignInMode.SIGN_IN);
	}

	public void NotifyGetAuthMethodsFailure(int code, string msg)
	{
		// Mode is not changed, so after InitUIFromCache the popup stays in LOADING with the raw
		// server message shown.
		_errorLabel.text = msg;
	}

	public void InitUIFromCache(params System.Object[] args)
	{
		// A new mediator each time the popup leaves the cache; RemoveMediator in ReturnUIToCache
		// pairs with this.
		_mediator = new InGameSignInPopupMediator(this);
		ResetInputText();
		// Loading stays visible until the mediator reports the account's auth methods.
		SetMode (SignInMode.LOADING);
		((_mediator as InGameSignInPopupMediator)).RequestLatestAuthMethods();
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		// Rebinds the callback's target and method as the tween group's delegate type, so the two
		// signatures must match or CreateDelegate throws. A null callback throws on
		// callback.Target.
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play(true);
	}
	
	public void HideUI(OnAnimationCompleted callback)
	{
		_showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
		_showHideTween.Play(false);
	}

	public void ReturnUIToCache()
	{	
		RemoveMediator();
	}
}
