/*
 * Shows a modal alert whose body, title, button layout, dismissal callback and optional countdown
 * all arrive through the args array of InitUIFromCache. Assigning AlertConfiguration switches
 * between a single centred confirm button and a confirm/cancel pair, and it sets localized labels
 * on them. Start connects the button clicks to OnConfirm and OnCancel. Each of these reports the
 * choice to the callback and then asks the UI state manager to hide this GameObject. In timer
 * mode, Update counts the countdown down each frame and re-formats the stored body text with the
 * remaining time. Awake caches the state manager that dismissal depends on.
 */
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;

using Belvevik.Lumberjack;
using System;
using UnityEngine;

public class Alert : MonoBehaviour, IUIManaged {
    
    /// <summary>
    /// confirmOnly and confirmWithTimer share the centred single-button layout. The other three
    /// show separate confirm and cancel buttons and differ only in their label keys.
    /// </summary>
    public enum AlertType{
        confirmOnly,
        confirmOrCancel,
        continueOrCancel,
        yesOrNo,
        confirmWithTimer
    }

    public enum Action {
        confirmed,
        canceled
    }

    /// <summary>
    /// Called once per button press, with confirmed or canceled, just before the alert hides
    /// itself.
    /// </summary>
    public delegate void AlertDismissedCallBack(Action action);

    [SerializeField]
    private UILabel _title;
    
    [SerializeField]
    private UILabel _body;

    [SerializeField]
    private GameObject _confirmButtonCenter;

    [SerializeField]
    private GameObject _confirmButton;
    
    [SerializeField]
    private GameObject _cancelButton;

    [SerializeField]
    private UILabel _confirmButtonLabel;

    [SerializeField]
    private UILabel _confirmButtonCenterLabel;
    
    [SerializeField]
    private UILabel _cancelButtonLabel;

    /// <summary>
    /// Milliseconds left. It is set only when InitUIFromCache gets a fifth argument, and Update
    /// lowers it only in confirmWithTimer mode, stopping at 0.
    /// </summary>
    private long _countDownTime;
    /// <summary>
    /// Format string with a {0} slot for the localized remaining time. It is kept apart from
    /// BodyText because Update overwrites BodyText every frame.
    /// </summary>
    private string _originalBodyText;
    private AlertDismissedCallBack _callback;
    private AlertType _alertType;
    private IUIStateManager _stateManager;

    public AlertDismissedCallBack Callback {
        get { return _callback; }
        set { _callback = value; }
    }

    /// <summary>
    /// The setter applies the layout at once. There is no default case, so a value outside the enum
    /// leaves the buttons as they were.
    /// </summary>
    public AlertType AlertConfiguration{
        get{ return _alertType; }
        set{
            _alertType = value;
            switch(_alertType){
            case AlertType.confirmWithTimer:
                _confirmButtonCenter.SetActive(true);
                _confirmButton.SetActive(false);
                _cancelButton.SetActive(false);
                // Same layout as confirmOnly; the timer part is handled entirely in Update.
                if(_confirmButtonCenterLabel != null) { _confirmButtonCenterLabel.text = L10NUtils.Localize("login_report_confirm"); }
                break;
            case AlertType.confirmOnly:
                _confirmButtonCenter.SetActive(true);
                _confirmButton.SetActive(false);
                _cancelButton.SetActive(false);
                if(_confirmButtonCenterLabel != null) { _confirmButtonCenterLabel.text = L10NUtils.Localize("login_report_confirm"); }
                break;
            case AlertType.confirmOrCancel:
                _confirmButtonCenter.SetActive(false);
                _confirmButton.SetActive(true);
                _cancelButton.SetActive(true);
                if(_confirmButtonLabel != null) _confirmButtonLabel.text = L10NUtils.Localize("confirm_button");
                if(_cancelButtonLabel != null) _cancelButtonLabel.text = L10NUtils.Localize("cancel_button");
                break;
            case AlertType.continueOrCancel:
                _confirmButtonCenter.SetActive(false);
                _confirmButton.SetActive(true);
                _cancelButton.SetActive(true);
                if(_confirmButtonLabel != null) _confirmButtonLabel.text = L10NUtils.Localize("continue_button");
                if(_cancelButtonLabel != null) _cancelButtonLabel.text = L10NUtils.Localize("cancel_button");
                break;
            case AlertType.yesOrNo:
                _confirmButtonCenter.SetActive(false);
                _confirmButton.SetActive(true);
                _cancelButton.SetActive(true);
                if(_confirmButtonLabel != null) _confirmButtonLabel.text = L10NUtils.Localize("yes_button");
                if(_cancelButtonLabel != null) _cancelButtonLabel.text = L10NUtils.Localize("no_button");
                break;
            }
        }
    }

    public string TitleText {
        get { return _title.text; }
        set { _title.text = value; }
    }
    
    public string BodyText {
        get { return _body.text; }
        set { _body.text = value; }
    }

    private void Awake() {
        _stateManager = ClientSingleton.Instance.UIStateManager;
    }
    
    private void Start() {
        // Removing each handler before adding it keeps at most one subscription per listener.
        _confirmButtonCenter.GetComponent<UIEventListener>().onClick -= OnConfirm;
        _confirmButtonCenter.GetComponent<UIEventListener>().onClick += OnConfirm;
        
        _confirmButton.GetComponent<UIEventListener>().onClick -= OnConfirm;
        _confirmButton.GetComponent<UIEventListener>().onClick += OnConfirm;
        
        _cancelButton.GetComponent<UIEventListener>().onClick -= OnCancel;
        _cancelButton.GetComponent<UIEventListener>().onClick += OnCancel;
    }

    private void Update() {
        if(AlertConfiguration == AlertType.confirmWithTimer) {
            // Converts frame seconds to milliseconds; for example, a 0.016 s frame subtracts 16.
            // The cast truncates any fraction.
            _countDownTime -= (long) (Time.deltaTime * 1000);
            if(_countDownTime < 0) {
                _countDownTime = 0;
            }
            BodyText = String.Format(_originalBodyText, L10NUtils.LocalizeTime(_countDownTime, false));
        }
    }

    /// <summary>
    /// Expected args are [0] body string, [1] title string, [2] alert type as a boxed int, [3]
    /// callback and an optional [4] countdown as a boxed long. With fewer than four args it logs an
    /// error and changes nothing. A boxed int in slot 4 would fail the long unboxing cast.
    /// </summary>
    public void InitUIFromCache(params object[] args) {
        if(args.Length < 4) {
            Logger.LogUi(LogLevel.ERROR, String.Format("Alert::InitUIFromCache(): Not enough args ({0})", args.Length));
            return;
        }
        _originalBodyText = (string) args[0];
        BodyText = (string) args[0];
        TitleText = (string) args[1];
        AlertConfiguration = (AlertType) (int) args[2];
        Callback = (AlertDismissedCallBack) args[3];
        if(args.Length > 4) {
            _countDownTime = (long) args[4];
        }
    }

    /// <summary>
    /// The show, hide and cache-return hooks do nothing here, and the animCallback argument is not
    /// called.
    /// </summary>
    public void HideUI(OnAnimationCompleted animCallback) {
    }

    public void ShowUI(OnAnimationCompleted animCallback) {
    }

    public void ReturnUIToCache() {
    }

    /// <summary>
    /// Dismissal goes through the shared UI state manager rather than deactivating the object
    /// directly.
    /// </summary>
    private void DismissMe() {
        _stateManager.HideUI(this.gameObject);
    }

    /// <summary>
    /// The callback runs before the alert is hidden. With no callback set, the press only dismisses
    /// the alert.
    /// </summary>
    private void OnConfirm(GameObject button) {
        if(_callback != null) {
            _callback(Action.confirmed);
        }
        
        DismissMe();
    }

    private void OnCancel(GameObject button) {
        if(_callback != null) {
            _callback(Action.canceled);
        }
        
        DismissMe();
    }
}
