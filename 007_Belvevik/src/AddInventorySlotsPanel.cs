/*
 * Runs a cached popup for buying extra inventory slots. The UI state manager fills it through
 * InitUIFromCache, animates it in and out with one tween group, and clears its button callback
 * when it goes back to the cache.
 */
using UnityEngine;
using System;
using Belvevik.StateManager.API;

public class AddInventorySlotsPanel : MonoBehaviour, IUIManaged
{
    [SerializeField] private TweenGroup _showHideTween = null;
    [SerializeField] private UIEventListener _closeListener = null;
    [SerializeField] private UILabel _slotsToBuyLabel = null;

    [SerializeField] private PremiumButton _premiumButton;
    public PremiumButton Button { get { return _premiumButton; } }

    private IUIStateManager _stateManager = null;
    
    private void Awake()
    {
        _stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;

        // Removing before adding keeps a single subscription if Awake runs again on a reused
        // object.
        _closeListener.onClick -= OnCloseClick;
        _closeListener.onClick += OnCloseClick;

        _premiumButton.PremiumButtonType = PremiumButton.ButtonType.Premium;
    }

    public void OnCloseClick(GameObject go)
    {
        _stateManager.HideUI(gameObject);
    }

    #region IUIManaged Implementation
    public void InitUIFromCache(params object[] args)
    {
        // Expects exactly the click handler, the integer price and the label text, in that order;
        // an argument of the wrong type throws on its cast.
        if (args.Length != 3)
        {
            Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, "AddInventorySlotsPanel::InitUIFromCache() Invalid Args");
            return;
        }

        _premiumButton.OnClick = (PremiumButton.OnPremiumButtonClick)args[0];
        _premiumButton.PremiumValue = (int)args[1];
        _slotsToBuyLabel.text = (string)args[2];
    }
    public void ShowUI(OnAnimationCompleted callback)
    {
        // Rebuilds the callback's target and method as the tween group's delegate type;
        // CreateDelegate throws if the two signatures are incompatible.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(true);
    }
    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
    }
    public void ReturnUIToCache()
    {
        // Dropping the handler stops a cached panel from invoking the previous caller's purchase.
        _premiumButton.OnClick = null;
    }
    #endregion //IUIManaged Implementation
}
