/*
 * Warning popup shown before attacking a shielded target, with a countdown of the shield's
 * remaining time. If the target is capped it shows a single close button; otherwise it shows
 * attack and cancel buttons. The caller's attack action arrives through InitUIFromCache, and every
 * button also closes the popup.
 */
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class ShieldAttackPopup : MonoBehaviour, IUIManaged
{
    public UIEventListener CancelButton;
    public UIEventListener AttackButton;

    [SerializeField] private UILabel _timeLeft;

    [SerializeField] private UILabel _warnGriefText;

    [SerializeField] private GameObject _attackCancelHolder;

    [SerializeField] private GameObject _closeHolder;

    [SerializeField] private UIEventListener _closeButton;

    private IUIStateManager _stateManager;
    private long _shieldTimeLeft;

    private void Start()
    {
        _stateManager = ClientSingleton.Instance.UIStateManager;

        CancelButton.onClick += CloseWindow;
        AttackButton.onClick += CloseWindow;
        _closeButton.onClick += CloseWindow;
    }

    public void CloseWindow(GameObject go)
    {
        _stateManager.HideUI(gameObject);
    }

    public void SetDate(long timeLeft)
    {
        _shieldTimeLeft = timeLeft;
        _timeLeft.text = L10NUtils.LocalizeTimePretty(_shieldTimeLeft);
    }

    private void Update()
    {
        // Time left is kept in milliseconds. A 0.0166 s frame truncates to 16 ms, which is
        // subtracted before the label is redrawn.
        int deltaTimeInMillis = (int) (Time.deltaTime * 1000);
        _shieldTimeLeft -= deltaTimeInMillis;
        _timeLeft.text = L10NUtils.LocalizeTimePretty(_shieldTimeLeft);
    }

    public void InitUIFromCache(params object[] args)
    {
        // Needs args[0] as the time left (long), args[1] as the attack click delegate and args[2]
        // as the capped flag. With fewer than three it logs and leaves the popup unchanged.
        if (args.Length < 3)
        {
            Belvevik.Lumberjack.Logger.LogUi(LogLevel.ERROR,
                string.Format("ShieldAttackPopup::InitUIFromCache() not enought args ({0})", args.Length));

            return;
        }

        long timeLeft = (long) args[0];
        bool isCapped = (bool) args[2];

        _warnGriefText.text = L10NUtils.Localize(isCapped
            ? "shield_active_settlement_overwhelmed"
            : "shield_active_warning");

        _attackCancelHolder.SetActive(!isCapped);
        _closeHolder.SetActive(isCapped);

        UIEventListener.VoidDelegate clickDelegate = (UIEventListener.VoidDelegate) args[1];

        SetDate(timeLeft);

        // Removing before adding keeps the delegate attached only once if the cached popup is
        // initialised again with the same delegate.
        AttackButton.onClick -= clickDelegate;
        AttackButton.onClick += clickDelegate;
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
    }

    public void HideUI(OnAnimationCompleted callback)
    {
    }

    public void ReturnUIToCache()
    {
    }
}
