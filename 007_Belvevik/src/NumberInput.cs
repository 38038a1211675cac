/*
 * Edits a bounded integer through a text field, plus and minus buttons that step once per click
 * and speed up while held, and optional max and clear buttons. Every change goes through the
 * CurrentValue setter, which clamps to the settable range, rewrites the localized text, notifies
 * the registered callback and refreshes which buttons are usable. Setup gives the range and
 * starting value. Start wires the input and button events, and Update turns held presses into
 * repeated steps. EnableInteraction grays the whole control out, and OnEnable keeps that choice
 * when the object is reactivated.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class NumberInput : MonoBehaviour
{
    public delegate void OnNumberValueChange(int val);

	[SerializeField]
	private AnimationCurve _curve;

	[SerializeField]
	private UIImageButton _plusButton;
	[SerializeField]
	private UIImageButton _minusButton;

    [SerializeField]
    private UIImageButton _maxButton;
    [SerializeField]
    private UIImageButton _clearButton;

	[SerializeField]
	private UILabel _maxButtonLabel;

	[SerializeField]
	private UIInput _input;
	[SerializeField]
	private UILabel _totalQty;

    /// <summary>
    /// Hold stepping uses both values: seconds held times _timeRangeScaler gives the curve's time,
    /// so ten seconds of holding spans curve time 0 to 1, and the curve's output times
    /// _maxIncrement gives the step per tick.
    /// </summary>
    private float _maxIncrement = 100f;
    private float _timeRangeScaler = 0.1f;

    [SerializeField]
    private TutorialStateHandlerNumberInput _plusTutorialHandler;
    public TutorialStateHandlerNumberInput TutorialHandler { get { return _plusTutorialHandler; } }

    [SerializeField]
    private UISprite _plusIcon;
    [SerializeField]
    private UISprite _minusIcon;

    private OnNumberValueChange onValueChange;

    private int _currentValue = 0;
    private int _minSettable = 0; // Minimum value setable (regardless of what's available to set)
    private int _maxSettable = 0; // Maximum value setable (may not be what's available to set)
    private int _maxAvailable = 0; // Maximum value available to set (must be adhered to)

    private float _plusPressTime = 0f;
    private float _minusPressTime = 0f;

    private bool _plusPressed = false;
    private bool _minusPressed = false;
    /// <summary>
    /// Update steps only when more than 0.08 seconds have passed since this time, so holding gives
    /// at most about twelve steps a second whatever the frame rate.
    /// </summary>
    private float _lastUpdateTime = 0f;

	// For when we are disabled (grayed and not interactable from the start)
	private bool _forcedDisabled = false;
    
    public int GetMaxValue()
    {
        return _maxAvailable;
    }

    public int GetMinValue()
    {
        return _minSettable;
    }
    
    public int CurrentValue
    {
        get { return _currentValue; }
        // Assigning the current value returns at once without touching the text. Mathf.Min applies
        // the upper bound and Mathf.Max the lower one, so with range 0 to 10 a request of 15
        // becomes 10 and -3 becomes 0; if the lower bound exceeded the upper one, the lower bound
        // would win.
        private set
        {
            if (_currentValue != value)
            {
                int lastValue = _currentValue;
                _currentValue = Mathf.Max(Mathf.Min(_maxSettable, value), _minSettable);
                // The text shows the clamped value even when it did not change, so a typed number
                // beyond a bound that is already reached is replaced.
                _input.text = L10NUtils.LocalizeNumber(_currentValue);

                // Listeners only update when clamping actually changed the value, so a request
                // beyond a bound that is already reached is silent.
                if (_currentValue != lastValue)
                {
                    if (onValueChange != null)
                    {
                        onValueChange(_currentValue);
                    }

                    UpdateButtons();
                }
            }
        }
    }

    /// <summary>
    /// The text is written first so it shows displayValue even when the setter returns early
    /// because displayValue already equals the current value; in that case no clamp against the new
    /// range happens. UpdateButtons is called explicitly because the setter calls it only on a
    /// change, so Setup(5, 20, 20) after a previous value of 5 still re-evaluates the buttons.
    /// </summary>
    public void Setup(int displayValue, int maxAvailable, int maxSettable, int minSettable = 0)
    {
        _input.text = L10NUtils.LocalizeNumber(displayValue);

        _maxSettable = maxSettable;
        _minSettable = minSettable;
        _maxAvailable = maxAvailable;

        if (_totalQty != null)
        {
            _totalQty.text = "/" + L10NUtils.LocalizeNumber(maxAvailable);
        }
        CurrentValue = displayValue;
        UpdateButtons();
    }

	/// <summary>
	/// Removing before adding keeps a callback registered twice from running twice per change.
	/// </summary>
	public void AddValueChangedCallback(OnNumberValueChange callback)
	{
		onValueChange -= callback;
		onValueChange += callback;
	}

    void Update()
    {
        if (Time.time - _lastUpdateTime > 0.08f)
        {
            _lastUpdateTime = Time.time;

            // Begin hold buttons
            if (_plusPressed)
            {
                // Example: after holding plus for 3 seconds the curve is read at 0.3; if it
                // returns 0.05 the step is 5. Outputs below 0.005 round to a step of 0, so nothing
                // moves until the curve rises. Plus wins when both flags are set, and these steps
                // come on top of the single step from the click handler.
                float increment = _curve.Evaluate((Time.time - _plusPressTime) * _timeRangeScaler) * _maxIncrement;
                CurrentValue += Mathf.RoundToInt(increment);
            }
            else if (_minusPressed)
            {
                float decrement = _curve.Evaluate((Time.time - _minusPressTime) * _timeRangeScaler) * _maxIncrement;
                CurrentValue -= Mathf.RoundToInt(decrement);
            }
            // End hold functionality
        }
	}

	#region Event Handlers
    /// <summary>
    /// Runs on submit and on deselect. Input that is empty, becomes empty once separators are
    /// removed, or fails int.TryParse (including numbers outside the int range) changes nothing. A
    /// parsed number goes through the clamp, so 999 with a maximum of 50 becomes 50.
    /// </summary>
    private void NumberEntry(string inputString)
    {
		if (!string.IsNullOrEmpty(inputString))
        {
            inputString = L10NUtils.RemoveNumberSeparaters(inputString);

            if (!string.IsNullOrEmpty(inputString))
            {
				int outVal = 0;
				if (int.TryParse(inputString, out outVal))
				{
				    CurrentValue = outVal;
				}
			}
		}
    }
	#endregion
	
	#region Mono Style
	/// <summary>
	/// Each handler is removed before being added so it is registered at most once. The clear
	/// button is optional, hence the null checks here, in OnDestroy and in UpdateButtons.
	/// </summary>
	void Start()
	{
        // Listen to number input from keyboard and number buttons
		_input.onSubmit -= NumberEntry;
		_input.onSubmit += NumberEntry;
		_input.onDeselect -= NumberEntry;
		_input.onDeselect += NumberEntry;
		
		_plusButton.GetComponent<UIEventListener>().onPress -= PlusButtonPress;
		_plusButton.GetComponent<UIEventListener>().onPress += PlusButtonPress;

		_plusButton.GetComponent<UIEventListener>().onHover -= PlusButtonHover;
		_plusButton.GetComponent<UIEventListener>().onHover += PlusButtonHover;

		_plusButton.GetComponent<UIEventListener>().onClick -= PlusButtonClick;
		_plusButton.GetComponent<UIEventListener>().onClick += PlusButtonClick;

		_minusButton.GetComponent<UIEventListener>().onPress -= MinusButtonPress;
		_minusButton.GetComponent<UIEventListener>().onPress += MinusButtonPress;

		_minusButton.GetComponent<UIEventListener>().onHover -= MinusButtonHover;
		_minusButton.GetComponent<UIEventListener>().onHover += MinusButtonHover;

		_minusButton.GetComponent<UIEventListener>().onClick -= MinusButtonClick;
		_minusButton.GetComponent<UIEventListener>().onClick += MinusButtonClick;

        _maxButton.GetComponent<UIEventListener>().onPress -= MaxButtonPress;
        _maxButton.GetComponent<UIEventListener>().onPress += MaxButtonPress;

        if (_clearButton != null)
        {
            _clearButton.GetComponent<UIEventListener>().onPress -= ClearButtonPress;
            _clearButton.GetComponent<UIEventListener>().onPress += ClearButtonPress;
        }
	}
	
	void OnDestroy()
	{
		// Remove handlers to the values in number input fields that get changed
		_input.onSubmit -= NumberEntry;
		_input.onDeselect -= NumberEntry;

		_plusButton.GetComponent<UIEventListener>().onPress -= PlusButtonPress;
		_plusButton.GetComponent<UIEventListener>().onHover -= PlusButtonHover;
		_plusButton.GetComponent<UIEventListener>().onClick -= PlusButtonClick;

		_minusButton.GetComponent<UIEventListener>().onPress -= MinusButtonPress;
		_minusButton.GetComponent<UIEventListener>().onHover -= MinusButtonHover;
		_minusButton.GetComponent<UIEventListener>().onClick -= MinusButtonClick;

        _maxButton.GetComponent<UIEventListener>().onPress -= MaxButtonPress;
        if (_clearButton != null)
        {
            _clearButton.GetComponent<UIEventListener>().onPress -= ClearButtonPress;
        }
	}

	void PlusButtonClick(GameObject go)
	{
        CurrentValue++;
	}

	/// <summary>
	/// Sliding off the button stops hold stepping although the press has not been released.
	/// </summary>
	void PlusButtonHover(GameObject go, bool hoverOver)
	{
		if(!hoverOver)
		{
		    _plusPressed = false;
		}
	}

    void PlusButtonPress(GameObject go, bool pressed)
    {
        _plusPressed = pressed;
        if (pressed)
        {
            _plusPressTime = Time.time;
        }
    }
	
	void MinusButtonHover(GameObject go, bool hoverOver)
	{
		if(!hoverOver)
		{
            _minusPressed = false;
		}
	}

	void MinusButtonPress(GameObject go, bool pressed)
	{
        _minusPressed = pressed;
        if (pressed)
        {
            _minusPressTime = Time.time;
        }
	}

    void MinusButtonClick(GameObject go)
    {
        CurrentValue--;
    }

    /// <summary>
    /// Acts only on the press, not the release; zero still passes through the clamp, so with a
    /// minimum of 5 the value becomes 5.
    /// </summary>
    void ClearButtonPress(GameObject go, bool pressed)
    {
        if (pressed)
        {
            CurrentValue = 0;
        }
    }

    /// <summary>
    /// Runs on both press and release because the flag is not checked; the second call assigns the
    /// same value and the setter ignores it.
    /// </summary>
    void MaxButtonPress(GameObject go, bool pressed)
    {
        CurrentValue = _maxSettable;
    }
	
	// Updates buttons to show enabled/disabled status
	private void UpdateButtons()
	{
        // tabletEnabled is true while the value can still rise, tabletDisabled while it can still
        // fall; with range 0 to 10 and value 10, plus and max are disabled and minus and clear
        // enabled. A direction that reaches its bound also loses its hold flag, so holding stops
        // at the bound.
        var tabletEnabled = _currentValue < _maxSettable;
        var tabletDisabled = _currentValue > _minSettable;
        
        _maxButton.isEnabled = tabletEnabled;
        _plusButton.isEnabled = tabletEnabled;

        if (!tabletEnabled)
        {
            _plusIcon.color = Utilities.KOTR_Grey_Color;
            _plusPressed = false;
        }
        else
        {
            _plusIcon.color = Color.white;
        }

        _minusButton.isEnabled = tabletDisabled;
        if (_clearButton != null)
        {
            _clearButton.isEnabled = tabletDisabled;
        }
        
        if(!tabletDisabled)
        {
            _minusIcon.color = Utilities.KOTR_Grey_Color;
            _minusPressed = false;
        }
        else
        {
            _minusIcon.color = Color.white;
        }
	}

	/// <summary>
	/// False cancels any hold, disables every button and the text field and grays the icons and max
	/// label. True does not enable everything; it re-derives button states from the value and range
	/// through UpdateButtons.
	/// </summary>
	public void EnableInteraction(bool active)
	{
		_forcedDisabled = !active;
		if (active)
		{
			UpdateButtons();
			_input.enabled = true;
			if (_totalQty != null)
			{
				_totalQty.enabled = true;
				_totalQty.color = _totalQty.color; // Keep our color and update its opacity
			}
		}
		else
		{
            _plusPressed = false;
            _minusPressed = false;
            _plusButton.isEnabled = false;
            _minusButton.isEnabled = false;
        	_maxButton.isEnabled = false;
			_maxButtonLabel.color = Utilities.DisabledTextColor;
			_plusIcon.color = Utilities.KOTR_Grey_Color;
			_minusIcon.color = Utilities.KOTR_Grey_Color;
			_input.selected = false;
			_input.enabled = false;
				
            if (_clearButton != null)
            {
				_clearButton.isEnabled = false;
            }
		}
	}

	/// <summary>
	/// A control disabled through EnableInteraction(false) comes back disabled, and an enabled one
	/// gets its buttons refreshed.
	/// </summary>
	void OnEnable()
	{
		EnableInteraction(!_forcedDisabled);
	}

	#endregion
}
