/*
 * Dialog asking the player to rate the app, shown and hidden by the UI state manager through a
 * tween group. The OK button records the current bundle version under "ratedVersion", saves prefs
 * and opens rating via CrossComs before hiding; the later button only hides.
 */
using Belvevik.Kotr.Services;
using ClientConfig = Belvevik.Kotr.Services.ClientConfig;
using Belvevik.StateManager.API;
using UnityEngine;

public class RateDialog : MonoBehaviour, IUIManaged
{
    [SerializeField] private UIEventListener _okButton;
    [SerializeField] private UIEventListener _laterButton;
    [SerializeField] private TweenGroup _showHideTween;
    private IUIStateManager _stateManager;

    private void Awake()
    {
        _okButton.onClick += RateGame;
        _laterButton.onClick += Close;

        _stateManager = ClientSingleton.Instance.UIStateManager;
    }

    public void InitUIFromCache(params object[] args)
    {
    }

    private void RateGame(GameObject go)
    {
        ClientConfig.GameConfig config = ClientSingleton.Instance.GameConfig;
        UserPrefs.SetString("ratedVersion", config.BundleVersion, true);
        PlayerPrefs.Save();
        CrossComs.RateApp();

        _stateManager.HideUI(gameObject);
    }

    private void Close(GameObject go)
    {
        _stateManager.HideUI(gameObject);
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // The completion callback is rebuilt as the tween group's delegate type from its target
        // and method, which throws if the signatures don't match; the same group plays with true
        // to show and false to hide.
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
    }
}
