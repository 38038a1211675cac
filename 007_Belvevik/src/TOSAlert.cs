/*
 * Terms-of-service alert with two link labels and a confirm button. The links open the URLs listed
 * on the user's account and fall back to fixed default pages if reading them fails. Confirming
 * reports Action.confirmed to the callback supplied through InitUIFromCache and then hides the
 * alert. Awake fetches the state manager and accounts service that the click handlers use.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using UnityEngine;

public class TOSAlert : MonoBehaviour, IUIManaged
{
    //-----------------------
    //LINKS
    //-----------------------
    [SerializeField] private UILabel _link1Label;
    [SerializeField] private UILabel _link2Label;

    //-----------------------
    //Buttons
    //-----------------------
    [SerializeField] private UILabel _body;
    [SerializeField] private GameObject _confirmButton;
    [SerializeField] private UILabel _confirmButtonLabel;

    private InputAlertDismissedCallBack _callback;
    private IUIStateManager _stateManager;
    private AccountsService _accountService;


    public enum Action
    {
        confirmed
    }

    public delegate void InputAlertDismissedCallBack(Action action);

    public InputAlertDismissedCallBack Callback
    {
        get { return _callback; }
        set { _callback = value; }
    }

    private void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _accountService = (AccountsService) KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ACCOUNTS_SERVICE);
    }

    private void Start()
    {
        // Removing each handler before adding it keeps it from being registered twice on the same
        // listener.
        _confirmButton.GetComponent<UIEventListener>().onClick -= OnConfirm;
        _confirmButton.GetComponent<UIEventListener>().onClick += OnConfirm;
        _link1Label.GetComponent<UIEventListener>().onClick -= Onlink1Click;
        _link1Label.GetComponent<UIEventListener>().onClick += Onlink1Click;
        _link2Label.GetComponent<UIEventListener>().onClick -= Onlink2Click;
        _link2Label.GetComponent<UIEventListener>().onClick += Onlink2Click;
    }

    public void InitUIFromCache(params object[] args)
    {
        // args[0] must be an InputAlertDismissedCallBack; it replaces any earlier callback.
        Callback = (InputAlertDismissedCallBack) args[0];
    }

    public void HideUI(OnAnimationCompleted animCallback)
    {
    }

    public void ShowUI(OnAnimationCompleted animCallback)
    {
    }

    public void ReturnUIToCache()
    {
    }

    private void DismissMe()
    {
        _stateManager.HideUI(gameObject);
    }

    private void Onlink1Click(GameObject go)
    {
        try
        {
            // Any exception while reading the account or its first URL, such as a missing entry,
            // sends the player to the default page instead.
            Application.OpenURL(this._accountService.GetUserAccount().TOSUrls[0]);
        }
        catch (System.Exception ex)
        {
            //Go to default
            Application.OpenURL("https://www.game-site.example/privacy-statement");
        }
    }

    private void Onlink2Click(GameObject go)
    {
        try
        {
            // Same as the first link, but uses the second entry of TOSUrls.
            Application.OpenURL(this._accountService.GetUserAccount().TOSUrls[1]);
        }
        catch (System.Exception ex)
        {
            //Go to default
            Application.OpenURL("https://www.game-site.example/terms-of-use");
        }
    }

    private void OnConfirm(GameObject button)
    {
        // The alert closes even when no callback was set.
        if (_callback != null)
        {
            _callback(Action.confirmed);
        }

        DismissMe();
    }
}
