/*
 * Modal text-entry alert. InitUIFromCache needs at least four args: body, title, placeholder text
 * and a dismissal callback. It also takes an optional max length and an optional no-spaces flag,
 * and it resets the input field on each reuse. Confirm passes the typed text to the callback with
 * Action.confirmed. Cancel passes Action.canceled and then hides the alert through the UI state
 * manager. Show and hide run no animation.
 */
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Lumberjack;

using UnityEngine;

public class InputAlert : MonoBehaviour, IUIManaged 
{
    /// <summary>
    /// Tells the callback which button closed the exchange; it is the callback's first argument.
    /// </summary>
    public enum Action 
    {
        confirmed,
        canceled,
    }

    public delegate void InputAlertDismissedCallBack(Action action, string input);

    [SerializeField] private UILabel _title;
    [SerializeField] private UILabel _body;
    [SerializeField] private GameObject _confirmButton;
    [SerializeField] private GameObject _cancelButton;
    [SerializeField] private UILabel _confirmButtonLabel;
    [SerializeField] private UIInput _input;
    [SerializeField] private UILabel _cancelButtonLabel;
    private InputAlertDismissedCallBack _callback;
    
    private IUIStateManager _stateManager;

    public InputAlertDismissedCallBack Callback
    {
        get
        {
            return this._callback;
        }

        set
        {
            this._callback = value;
        }
    }

    public string TitleText 
    {
        get
        {
            return this._title.text;
        }
        
        set
        {
            this._title.text = value;
        }
    }
    
    public string BodyText 
    {
        get
        {
            return this._body.text;
        }
        
        set
        {
            this._body.text = value;
        }
    }

	void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
	}
	
	void Start()
    {
        // Removing a handler before adding it keeps one subscription per handler, even if this
        // runs again on the same listener.
        _confirmButton.GetComponent<UIEventListener>().onClick -= OnConfirm;
        _confirmButton.GetComponent<UIEventListener>().onClick += OnConfirm;

        _cancelButton.GetComponent<UIEventListener>().onClick -= OnCancel;
        _cancelButton.GetComponent<UIEventListener>().onClick += OnCancel;
	}

    public void InitUIFromCache(params object[] args)
    {
        // With fewer than four args, an error is logged and the fields keep their values from the
        // previous use.
        if(args.Length < 4)
        {
            Logger.LogUi(LogLevel.ERROR, string.Format("Alert::InitUIFromCache(): Not enough args ({0})", args.Length));
            return;
        }

        _confirmButton.SetActive(true);
        _cancelButton.SetActive(true);

        if(_confirmButtonLabel != null)
        {
            _confirmButtonLabel.text = L10NUtils.Localize("confirm_button");
        }
        
        if(_cancelButtonLabel != null)
        {
            _cancelButtonLabel.text = L10NUtils.Localize("cancel_button");
        }

        // A fifth arg is read as an int length limit; without it the limit is 1000.
        _input.maxChars = args.Length > 4 ? (int)args[4] : 1000;
        _input.text = string.Empty;
        _input.clearOnSelect = true;
        _input.defaultText = (string)args[2];

        // When a sixth arg is true, the validator returns '\0' for a space and passes every other
        // character through unchanged.
        if(args.Length > 5 && (bool)args[5]){
            _input.validator = delegate(string currentText, char nextChar) {
                if(nextChar == ' '){
                    return '\0';
                }else{
                    return nextChar;
                }
            };
        }else{
            _input.validator = null;
        }

        BodyText = (string)args[0];
        TitleText = (string)args[1];
        Callback = (InputAlertDismissedCallBack)args[3];  
    }

	public void HideUI(OnAnimationCompleted animCallback){
	}
	
	public void ShowUI(OnAnimationCompleted animCallback){
	}
	
	public void ReturnUIToCache(){
	}


    private void DismissMe()
    {
		_stateManager.HideUI(gameObject);
    }
    
    /// <summary>
    /// Confirm does not call DismissMe, so the alert stays visible after the callback runs.
    /// </summary>
    private void OnConfirm(GameObject button)
    {
        if(_callback != null)
        {
            _callback(Action.confirmed, _input.text);
        }
    }
    
    private void OnCancel(GameObject button)
    {
        if(_callback != null)
        {
            _callback(Action.canceled, _input.text);
        }

        // Cancel always hides the alert, after the callback has run if one is set.
        DismissMe();
    }
}
