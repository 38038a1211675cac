/*
 * Collects an email, password and password confirmation for a cross-platform account, checks them
 * on the client, and hands valid input to a mediator. Awoken sets placeholder text and wires input
 * and button events, and each field's submit or deselect recolours the submit button. A submit
 * click sends the input on only when CheckClientSideOK passes, and the error label is overwritten
 * either way. The mediator reports back through the Notify methods, which write to the blackboard
 * or open the email validation popup, then hide this UI. InitUIFromCache must run before these
 * paths, since it supplies the blackboard and creates the mediator.
 */
using System.Timers;
using UnityEngine;
using static Belvevik.Kotr.Events.Startup;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.DynamicLoading.Mediators;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;

public class CreateCrossPlatformAccount : MediatedUi, IUIManaged
{
	[SerializeField]
	private UIInput _emailInput;

	[SerializeField]
	private UIInput _passwordInput;
	
	[SerializeField]
	private UIInput _confirmPasswordInput;

	[SerializeField]
	private UIImageButton _submitButton;

	[SerializeField]
	private UILabel _errorDisplay;

	[SerializeField]
	private UIEventListener _closeButton;

	/// <summary>
	/// Outcomes that keep this screen open, unlike NotifyFatalError. Each maps to a localized
	/// message in NotifyRecoverableError.
	/// </summary>
	public enum RecoverableErrorConditions
	{ 
		USERNAME_IN_USE,
		INVALID_EMAIL
	}

	private LanguageManager _languageManager;
	private IUIStateManager _stateManager;

	/// <summary>
	/// Set from the first argument of InitUIFromCache and null until then, so the Notify methods
	/// depend on that call.
	/// </summary>
	private DynamicLoadingNGUIMediator _behaviourTreeBlackboard = null;

	protected override void Awoken ()
	{
		base.Awoken();

		_stateManager = ClientSingleton.Instance.UIStateManager;
		_languageManager = ClientSingleton.Instance.LanguageManager;
		
		_emailInput.defaultText = L10NUtils.Localize("register_email_label");
		_passwordInput.defaultText = L10NUtils.Localize("register_password_label");
		_confirmPasswordInput.defaultText = L10NUtils.Localize("register_password_confirm_label");

		_emailInput.onSubmit += HandleOnEmailSubmit;
		// Deselect is wired as well as submit, so leaving a field without pressing enter still
		// refreshes the button colour.
		_emailInput.onDeselect += HandleOnEmailSubmit;

		_passwordInput.onSubmit += HandleOnPasswordSubmit;
		_passwordInput.onDeselect += HandleOnPasswordSubmit;

		_confirmPasswordInput.onSubmit += HandleOnConfirmPasswordSubmit;
		_confirmPasswordInput.onDeselect += HandleOnConfirmPasswordSubmit;

		UIEventListener.Get(_submitButton.gameObject).onClick += HandleSubmitClick;
		_closeButton.onClick += HandleCloseClick;
	}

	void HandleCloseClick (GameObject go)
	{
		_stateManager.HideUI(this.gameObject);
	}

	void HandleSubmitClick (GameObject go)
	{

		string errors = string.Empty;
		if(CheckClientSideOK(out errors))
		{
			((CreateCrossPlatformAccountMediator)_mediator).AddCrossPlatformAuthMethod(_emailInput.text, _passwordInput.text, _languageManager.GetCurrentLanguageCode());
		}
		// errors is empty when the check passes, so a valid submit clears any earlier message.
		_errorDisplay.text = errors;
	}

	void HandleOnConfirmPasswordSubmit (string inputString)
	{
		CheckShouldSubmitButtonBeGreen();
	}

	void HandleOnPasswordSubmit (string inputString)
	{
		CheckShouldSubmitButtonBeGreen();
	}
	

	void HandleOnEmailSubmit (string inputString)
	{
		CheckShouldSubmitButtonBeGreen();
	}

	void CheckShouldSubmitButtonBeGreen()
	{
		// Text equal to the placeholder counts as not entered, so an untouched email field fails
		// here.
		bool isGood = _emailInput.text != _emailInput.defaultText && !string.IsNullOrEmpty(_emailInput.text);

		if(isGood)
		{
			// Each stage runs only if the previous one passed, so the comparisons stop at the
			// first failure.
			isGood = isGood && 
				_passwordInput.label.text != _passwordInput.defaultText && 
				_confirmPasswordInput.label.text != _confirmPasswordInput.defaultText;
		}

		if(isGood)
		{
			isGood = isGood && _passwordInput.text == _confirmPasswordInput.text;
		}

		if(isGood)
		{
			// Green only signals that the fields look complete and match. HandleSubmitClick still
			// validates on its own.
			_submitButton.normalSprite = "button_CTA_green_normal";
			_submitButton.hoverSprite = _submitButton.pressedSprite = "button_CTA_green_hover";
		}
		else
		{
			_submitButton.normalSprite = "button_blue_normal";
			_submitButton.hoverSprite = _submitButton.pressedSprite = "button_blue_hover";
		}
		// Needed so the changed sprite names take effect on the button.
		_submitButton.UpdateImage();
	}

	bool CheckClientSideOK(out string errors)
	{
		errors = string.Empty;
		// Checks run in a fixed order and keep only the first failure. For example, a blank email
		// with mismatched passwords reports only UsernameBlank.
		bool ok = _emailInput.text != _emailInput.defaultText;
		if(!ok)
		{
			errors = L10NUtils.Localize("UsernameBlank");
		}
		else
		{
			ok = !string.IsNullOrEmpty(_emailInput.text);	
			if(!ok)
			{
				errors = L10NUtils.Localize("EmailInvalid");
			}
			else if(_passwordInput.text == _passwordInput.defaultText)
			{
				ok = false;
				errors = L10NUtils.Localize("PasswordBlank");
			}
			else if(_confirmPasswordInput.text == _confirmPasswordInput.defaultText)
			{
				ok = false;
				errors = L10NUtils.Localize("register_password_confirm");
			}
			else if(_confirmPasswordInput.text != _passwordInput.text)
			{
				ok = false;
				errors = L10NUtils.Localize("register_password_nomatch");
			}

		}
		return ok;
	}

	public void NotifyAccountCreatedSuccess()
	{	
		// Marks the interactive load step done on the blackboard before closing.
		_behaviourTreeBlackboard.SetBlackboardValue("load_interactive_done", null, true);
		_stateManager.HideUI(this.gameObject);
	}

	public void NotifySuccess()
	{
		// The entered email and the blackboard go to the popup so it can carry the flow on.
		GameObject newUI = _stateManager.InstantiateUI("EmailValidationPopup", _emailInput.text, _behaviourTreeBlackboard);

		_stateManager.ShowUI(newUI);
		_stateManager.HideUI(this.gameObject);
	}

	public void NotifyRecoverableError(RecoverableErrorConditions condition)
	{
		switch(condition)
		{
			case RecoverableErrorConditions.USERNAME_IN_USE:
				_errorDisplay.text = L10NUtils.Localize("UsernameTaken");
				break;
			case RecoverableErrorConditions.INVALID_EMAIL:
				_errorDisplay.text = L10NUtils.Localize("EmailInvalid");
				break;
		}
	}

	public void NotifyFatalError(int code, string msg, DownloadIssueType errorType)
	{
		// load_error_occured is written last, after the fields that describe the error.
		_behaviourTreeBlackboard.SetBlackboardValue("load_error_area", null, DynamicLoadingNGUIMediator.LoadLoginErrorArea.LLEA_ACCOUNT_DETECTION);
		_behaviourTreeBlackboard.SetBlackboardValue("load_error_type", null, errorType);
		_behaviourTreeBlackboard.SetBlackboardValue("load_error_subtype", null, code);
		_behaviourTreeBlackboard.SetBlackboardValue("load_error_message", null, msg);
		_behaviourTreeBlackboard.SetBlackboardValue("load_error_occured", null, true);
		
		_stateManager.HideUI(this.gameObject);
	}

	//IUIManaged
	public void InitUIFromCache(params object[] args)
	{
		_behaviourTreeBlackboard = (DynamicLoadingNGUIMediator)args[0];
		// args[1] must be a bool, since the cast throws otherwise. It is passed straight into the
		// mediator's constructor.
		_mediator = new CreateCrossPlatformAccountMediator(this, (bool)args[1]);
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		
	}

	public void HideUI(OnAnimationCompleted callback)
	{
		
	}

	public void ReturnUIToCache()
	{
		// Drops the mediator on return to the cache. The next InitUIFromCache creates a fresh one.
		RemoveMediator();
	}
}
