/*
 * Shows a premium-currency cost on a button and turns a click into a purchase request. Setting
 * PremiumValue calls SetText, which writes the label at once for the first value after enabling or
 * reset, or while the spinner shows; otherwise it queues the value so that Update fades the button
 * out, swaps the label and fades it back in. UpdateSprite picks sprites from the button type,
 * whether the cost is free, and the lock. A click checks the balance from SettlementService, opens
 * the buy-gold screen or a confirmation when needed, then enters the spinner state and calls
 * OnClick until ResetButton restores the button.
 */
using System;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Context;

public class PremiumButton : MonoBehaviour
{
    public delegate void OnPremiumButtonClick(GameObject gameObject);
    public enum ButtonType
    {
        Premium,
        Speedup,
        NoIcon
    }

    /// <summary>
    /// In ShowButton, Update runs the fade logic; in Spinner it only fades out. ActivateSpinner and
    /// ForceSpinner also disable the collider, so no second click arrives until ResetButton.
    /// </summary>
    protected enum State
    {
        ShowButton,
        Spinner
    }

    protected State _state = State.ShowButton;

    // Variables 
    [SerializeField]
    protected UILabel _ammountLabel;
    [SerializeField]
    protected UIImageButton _button;
    [SerializeField]
    protected UIEventListener _eventListener;
    [SerializeField]
    protected UIPanel _buttonPanel;
    [SerializeField]
    protected UIPanel _spinnerPanel;

    /// <summary>
    /// _premValue is the latest assigned cost, _newPremValue the cost on the label or being faded
    /// in, and _oldPremValue the cost before the latest change; SetText compares them to decide
    /// whether a fade is needed.
    /// </summary>
    [SerializeField]
    protected int _oldPremValue = -1;
    [SerializeField]
    protected int _newPremValue = 0;
    [SerializeField]
    protected int _premValue = 0;

    [SerializeField]
    protected bool _changeAlphaOnValueChange = true;

    public OnPremiumButtonClick OnClick;//Event that gets fired off

    protected ButtonType _premiumButtonType = ButtonType.Premium;//Types of premium button that get set
    /// <summary>
    /// Changing the type, or the lock below, re-runs SetText with the current cost and refreshes
    /// the sprite.
    /// </summary>
    public ButtonType PremiumButtonType
    {
        get { return _premiumButtonType; }
        set { _premiumButtonType = value; SetText(PremiumValue); UpdateSprite(); }
    }

    protected bool _isLocked = false;//Locks value so things cant get changed during last setup
    public bool IsLocked { get { return _isLocked; } set { _isLocked = value; SetText(PremiumValue); UpdateSprite(); } }

    protected IUIStateManager _stateManager; // State Manager

    /// <summary>
    /// _haveNewValueToShow marks a queued label change, and _oldValueStillShowing marks its first
    /// phase, fading out before the swap. _noValue forces the next SetText to write immediately.
    /// _hideWhenFree keeps the button invisible for costs of zero or less.
    /// </summary>
    protected bool _haveNewValueToShow = false;
    protected bool _oldValueStillShowing = false;
    protected bool _noValue = true;
    protected bool _hideWhenFree = false;

    //Services
    protected SettlementService settlementService;

    /// <summary>
    /// The first value after reactivation appears without fading from whatever the label showed
    /// before.
    /// </summary>
    void OnEnable()
    {
        // When enabled again, force _noValue to be handled as first value set
        _noValue = true;
    }

    public void ForceSpinner()
    {
        _button.collider.enabled = false;
        _state = State.Spinner;
        _spinnerPanel.gameObject.SetActive(true);
    }

    public int PremiumValue
    {
        get { return _premValue; }
        set
        {
            // Assignments while the object is inactive are dropped, so the caller must activate
            // the button before setting its cost. _oldPremValue moves only on a real change.
            if (gameObject.activeSelf)
            {
                if (_premValue != value) { _oldPremValue = _premValue; }
                _premValue = value;
                SetText(_premValue);
            }
        }
    }

	/// <summary>
	/// Undoes ActivateSpinner and clears any queued fade; _noValue makes the next cost appear
	/// without a fade.
	/// </summary>
	public void ResetButton()
	{
		_state = State.ShowButton;
		_spinnerPanel.gameObject.SetActive(false);
		_button.collider.enabled = true;
		
		_haveNewValueToShow = false;
		_oldValueStillShowing = false;
		_noValue = true;
 	}
	/// <summary>
	/// The panel starts transparent, so Update fades it in at 2 per second, about half a second.
	/// The state manager and settlement service fetched here are what OnButtonClick relies on.
	/// </summary>
	void Awake()
	{
		//Hide the button then start
		_buttonPanel.alpha = 0;
        _eventListener.onClick -= OnButtonClick;
		_eventListener.onClick += OnButtonClick;
		
		UpdateSprite();
		ResetButton();

        _stateManager = ClientSingleton.Instance.UIStateManager;

        settlementService = KotrContext.Instance.ServerContext.Api.Services.GetService<SettlementService>();
	}

    protected void SetText(int value)
    {
        // On this path the label, _newPremValue and _oldPremValue all take the value, so nothing
        // is left to fade. Zero or less shows the localized free text and a locked positive cost a
        // blank label, but UpdateSprite then blanks the label whenever the button is locked.
        if (_state != State.ShowButton || _noValue)
        {
            _noValue = false;
            _newPremValue = value;
            _oldPremValue = value;
            _haveNewValueToShow = false;

            if (value <= 0)
            {
                _ammountLabel.text = L10NUtils.Localize("queue_speedup_free_label");
            }
            else if (_isLocked)
            {
                _ammountLabel.text = string.Empty;
            }
            else
            {
                _ammountLabel.text = L10NUtils.LocalizeNumber(value);
            }
            
            UpdateSprite();
        }
        else
        {
            // A new value is queued when _newPremValue and _premValue differ, or when the label is
            // still blank after the button was unlocked.
            if (_newPremValue != _premValue || (!_isLocked && _ammountLabel.text == string.Empty))
            {
                _haveNewValueToShow = true;
                _oldValueStillShowing = true;
                _newPremValue = value;
            }
        }

		//If the new value and old value have different free ness update the sprite
		//This covers case where buttons are hidden
		if(_oldPremValue == 0 || _premValue == 0)
		{
			// A queued change is skipped here because UpdateValueDisplay refreshes the sprite when
			// the label swaps.
			if(_oldPremValue != _premValue && !_haveNewValueToShow)
			{
				UpdateSprite();
			}
		}
    }

    /// <summary>
    /// Applies the same label rules as SetText's immediate branch to the queued value, at the
    /// midpoint of the fade.
    /// </summary>
    private void UpdateValueDisplay()
    {
        if (_newPremValue <= 0)
        {
            _ammountLabel.text = L10NUtils.Localize("queue_speedup_free_label");
        }
        else if (_isLocked)
        {
            _ammountLabel.text = string.Empty;
        }
        else
        {
            _ammountLabel.text = L10NUtils.LocalizeNumber(_newPremValue);
        }

        UpdateSprite();
    }

    void Update()
    {
        switch (_state)
        {
            case State.ShowButton:
                if (_changeAlphaOnValueChange)
                {
                    if (_haveNewValueToShow)
                    {
                        if (_oldValueStillShowing)
                        {
                            // Alpha falls 5 per second, so a fully visible button takes about 0.2
                            // seconds to go out. The label swaps just above 0, and the second
                            // phase raises alpha at the same rate until 0.99 clears both flags.
                            _buttonPanel.alpha = Mathf.Clamp01(_buttonPanel.alpha - Time.deltaTime * 5.0f);
                            if (_buttonPanel.alpha <= 0.01f)
                            {
                                UpdateValueDisplay();
                                _oldValueStillShowing = false;
                            }
                        }
                        else
                        {
                            // With _hideWhenFree and a new cost of zero or less the fade-in never
                            // starts, so _haveNewValueToShow stays set while the button stays
                            // hidden.
                            if (_hideWhenFree && _newPremValue <= 0)
                            {
                                //stay invisible
                            }
                            else
                            {
                                _buttonPanel.alpha = Mathf.Clamp01(_buttonPanel.alpha + Time.deltaTime * 5.0f);
                                if (_buttonPanel.alpha >= 0.99f)
                                {
                                    _oldValueStillShowing = false;
                                    _haveNewValueToShow = false;
                                }
                            }
                        }
                    }
                    else if (_hideWhenFree && _premValue <= 0)
                    {
                        _buttonPanel.alpha = Mathf.Clamp01(_buttonPanel.alpha - Time.deltaTime * 5.0f);
                    }
                    else
                    {
                        _buttonPanel.alpha = Mathf.Clamp01(_buttonPanel.alpha + Time.deltaTime * 2.0f);
                    }
                }
                else
                {
                    // Without fading, visibility snaps to 0 or 1, and a queued label change is
                    // applied on this frame.
                    if (_hideWhenFree && _premValue <= 0)
                    {
                        _buttonPanel.alpha = 0.0f;
                    }
                    else
                    {
                        _buttonPanel.alpha = 1.0f;
                    }

                    if (_haveNewValueToShow)
                    {
                        UpdateValueDisplay();
                        _haveNewValueToShow = false;
                        _oldValueStillShowing = false;
                    }

                }
                break;
            case State.Spinner:
                // Only the button fades, at 4 per second; the spinner panel was activated in
                // ActivateSpinner.
                _buttonPanel.alpha = Mathf.Clamp01(_buttonPanel.alpha - Time.deltaTime * 4.0f);
                break;
        }

        // Subclass hook that runs every frame after the alpha handling, in both states.
        UpdateLater();
    }

    protected virtual void UpdateLater()
    {

    }

    protected virtual void UpdateSprite()
    {
        // Each type has a free look and a paid look, with the label at its own x position; NoIcon
        // keeps the same sprites for both and only moves the label.
        switch (PremiumButtonType)
        {
            case ButtonType.Premium:
                if (PremiumValue <= 0)
                {
                    _ammountLabel.transform.localPosition = new Vector3(65, 9.0f, -0.5f);
                    _button.normalSprite = "button_green_28px_normal";
                    _button.hoverSprite = "button_green_28px_hover";
                    _button.pressedSprite = "button_green_28px_pressed";
                }
                else
                {
                    _ammountLabel.transform.localPosition = new Vector3(55.0f, 9.0f, -0.5f);
                    _button.normalSprite = "button_gold_purchase_normal";
                    _button.hoverSprite = "button_gold_purchase_hover";
                    _button.pressedSprite = "button_gold_purchase_pressed";
                }
                break;
            case ButtonType.Speedup:
                if (PremiumValue <= 0)
                {
                    _ammountLabel.transform.localPosition = new Vector3(67.0f, 9.0f, -0.5f);
                    _button.normalSprite = "button_free_speedup_normal";
                    _button.hoverSprite = "button_free_speedup_hover";
                    _button.pressedSprite = "button_free_speedup_pressed";
                }
                else
                {
                    _ammountLabel.transform.localPosition = new Vector3(79.0f, 9.0f, -0.5f);
                    _button.normalSprite = "button_gold_speedup_normal";
                    _button.hoverSprite = "button_gold_speedup_hover";
                    _button.pressedSprite = "button_gold_speedup_pressed";
                }
                break;
            case ButtonType.NoIcon:
                if (PremiumValue <= 0)
                {
                    _ammountLabel.transform.localPosition = new Vector3(45.0f, 9.0f, -0.5f);
                    _button.normalSprite = "button_gold_buy_normal";
                    _button.hoverSprite = "button_gold_buy_hover";
                    _button.pressedSprite = "button_gold_buy_pressed";
                }
                else
                {
                    _ammountLabel.transform.localPosition = new Vector3(55.0f, 9.0f, -0.5f);
                    _button.normalSprite = "button_gold_buy_normal";
                    _button.hoverSprite = "button_gold_buy_hover";
                    _button.pressedSprite = "button_gold_buy_pressed";
                }
                break;
        }

        // The lock overrides the type's choice with the disabled sprite for all three states and
        // clears the label.
        if (IsLocked)
        {
            _ammountLabel.text = string.Empty;
            _button.normalSprite = "button_gold_disabled";
            _button.hoverSprite = "button_gold_disabled";
            _button.pressedSprite = "button_gold_disabled";
        }

        // Assigning the sprite name directly shows the new normal sprite now rather than only on
        // the next state change.
        _button.target.spriteName = _button.normalSprite;
    }

    protected virtual void OnButtonClick(GameObject go)
    {
        // Clicks do nothing without an OnClick handler or while locked. With too little currency,
        // the buy-gold screen is opened (or left alone if already on the stack) and OnClick is not
        // called. A positive cost asks for confirmation when ShouldConfirm allows, and
        // OnConfirmClick proceeds only on confirmed, so cancelling leaves the button usable. A
        // cost of zero or less goes straight to DoClick.
        if (OnClick != null && !_isLocked)
        {
            // Ensure we have enough currency to do what we want
            if (settlementService.GetTotalPremiumCurrency() < PremiumValue)
            {
                // Show buy gold screen
                var screen = _stateManager.GetFromStack("BuyGoldScreen");

                if (screen == null)
                {
                    // The buy-gold screen opens as a dialog over an additive scene and as an
                    // exclusive panel otherwise.
                    var data = new ControllerData
                    {
                        Anchor = SceneAnchor.TOP_CENTER,
                        Animated = false,
                        AutoCacheAfterHide = true,
                        CloseOnBgClick = true,
                        HasBgCollider = true,
                        IgnoreBackButton = false,
                        TypeOfUI =
                            ClientSingleton.Instance.TransitionManager.IsCurrentSceneAdditive()
                                ? UITypes.DIALOG
                                : UITypes.EXCLUSIVE_PANEL
                    };

                    screen = _stateManager.InstantiateUI("BuyGoldScreen", data);

                    _stateManager.ShowUI(screen);
                }
                return;
            }

            // Check to see if user has confirm turned on, we want to ask user to confirm if they are gonna spend any premium currency
            if (PremiumValue > 0)
            {
                if (ShouldConfirm())
                {
                    var alert = _stateManager.InstantiateUI(ConfirmGoldScreen.RESOURCE_ID, string.Empty, string.Empty, Alert.AlertType.confirmOrCancel, new Alert.AlertDismissedCallBack(OnConfirmClick));

                    if (alert != null)
                    {
                        alert.GetComponent<ConfirmGoldScreen>().Init(PremiumValue);

                        _stateManager.ShowUI(alert);
                    }
                }
                else
                {
                    //Activate spinner and when the server call returns, do the transaction locally, reset this button, and show the spinner
                    DoClick();
                }
            }
            else
            {
                //Activate spinner and when the server call returns, do the transaction locally, reset this button, and show the spinner
                DoClick();
            }
        }
    }

    protected bool ShouldConfirm()
    {
        // Confirmation is on by default when the preference is missing; only a stored 1 keeps it
        // on, and any other integer turns it off.
        var shouldConfirm = 1;

        if (Belvevik.Kotr.Services.UserPrefs.HasKey(Belvevik.Kotr.Services.UserPrefs.KEY_GOLD_CONFIRM, true))
        {
            shouldConfirm = Belvevik.Kotr.Services.UserPrefs.GetInt(Belvevik.Kotr.Services.UserPrefs.KEY_GOLD_CONFIRM, true);
        }

        return shouldConfirm == 1;
    }

    protected void OnConfirmClick(Alert.Action action)
    {
        if (action == Alert.Action.confirmed)
        {
            DoClick();
        }
    }

    public void ActivateSpinner()
    {
        _button.collider.enabled = false;
        _state = State.Spinner;
        _spinnerPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// The spinner is activated before OnClick runs, so the collider is already off during the
    /// handler, and a handler that calls ResetButton synchronously is not overridden afterwards.
    /// </summary>
    protected void DoClick()
    {
        ActivateSpinner();
        OnClick(this.gameObject);
    }

	/// <summary>
	/// Both panels clip against the same parent panel, so the button and its spinner are cut off
	/// alike.
	/// </summary>
	public void SetClippingPanel(UIPanel panel)
	{
		_buttonPanel.cascadeClipping = true;
        _buttonPanel.parentClippingPanel = panel;

        _spinnerPanel.cascadeClipping = true;
        _spinnerPanel.parentClippingPanel = panel;
	}
}
