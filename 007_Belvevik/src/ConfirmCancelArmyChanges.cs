/*
 * Shows a yes/no dialog with a localized message and reports the choice to a caller-supplied
 * delegate. InitUIFromCache takes the delegate in args[0] and the message key in args[1]. Either
 * button invokes the delegate, if one is set, with true or false, and then hides the dialog. Show
 * and hide play the same tween group forward or backward and pass the state manager's completion
 * callback on to it.
 */
using Belvevik.StateManager.API;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services;
using UnityEngine;

public class ConfirmCancelArmyChanges : MonoBehaviour, IUIManaged
{
    [SerializeField]
    private UILabel _message;
    [SerializeField]
    private UIImageButton _yesButton;
    [SerializeField]
    private UIImageButton _noButton;
    [SerializeField]
    private TweenGroup _showHideTween;

    private IUIStateManager _stateManager;
    private HandlePopupDelegate _handleDelegate;

    void Awake()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;
        UIEventListener.Get(_yesButton.gameObject).onClick += YesClicked;
        UIEventListener.Get(_noButton.gameObject).onClick += NoClicked;
    }

    /// <summary>
    /// The delegate runs before the dialog is hidden, so the caller reacts while the dialog is
    /// still in place.
    /// </summary>
    private void NoClicked(GameObject go)
    {
        if(_handleDelegate != null)
        {
            _handleDelegate(false);
        }

        _stateManager.HideUI(gameObject);
    }

    private void YesClicked(GameObject go)
    {
        if(_handleDelegate != null)
        {
            _handleDelegate(true);
        }

        _stateManager.HideUI(gameObject);
    }

    #region IUIManaged Members

    public void InitUIFromCache(params object[] args)
    {
        _handleDelegate = (HandlePopupDelegate) args[0];
        _message.text = L10NUtils.Localize ((string) args [1]);
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // Rebuilds the callback as the tween group's delegate type from the same target and
        // method, which requires the two delegate types to have matching signatures.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play (true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play (false);
    }


    public delegate void HandlePopupDelegate(bool yes);

    public void ReturnUIToCache()
    {
    }

    #endregion
}
