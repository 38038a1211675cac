/*
 * Shows a level-up popup with a gold reward, the new level and a body text, and closes it when its
 * button is clicked. The UI manager calls InitUIFromCache with the values and ReturnUIToCache when
 * the popup goes back to the cache. The button click hides the popup through the UI state manager
 * and raises the special level-up accepted event. The advisor texture loaded on init is unloaded
 * on return.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;
using System;
using Belvevik.Lumberjack;
using Belvevik.Shared;
using Belvevik.Kotr.Buffs;


public class SpecialLevelUp: MediatedUi, IUIManaged
{
    [SerializeField]
    private UINetworkImageButton _button;
    [SerializeField]
    private UILabel _goldAmountLabel;
    [SerializeField]
    private UILabel _levelLabel;
    [SerializeField]
    private UILabel _bodyLabel;
    [SerializeField]
    private UITexture _advisorTexture;
    private Texture2D _bgTex1;
    private Texture2D _bgTex2;

    private IUIStateManager _stateManager;

    private Texture2D _advisorTex = null;

    protected override void Awoken()
    {
        base.Awoken();
        // Cached here so that PremiumClicked can hide this popup later.
        _stateManager = ClientSingleton.Instance.UIStateManager;
    }

    private void PremiumClicked(GameObject go)
    {
        _stateManager.HideUI(gameObject);
        LevelProgression.TriggerOnSpecialLevelupAccepted();
    }

    private void SetData(int goldAmount, int level, string bodyTextKey)
    {
        // Builds the localized gold amount, then the reward text, then applies ToUpperDigit to the
        // whole string.
        _goldAmountLabel.text = string.Format("{0} " + "leaderboards_screen_gold_reward".Localize(), L10NUtils.LocalizeNumber(goldAmount)).ToUpperDigit();
        _levelLabel.text = L10NUtils.LocalizeNumber(level);
        _bodyLabel.text = bodyTextKey.Localize();

        // These three notification keys get a plain OK label; any other key gets the province-up
        // button text.
        if (bodyTextKey.Equals("province_up_soon_first_notification") || bodyTextKey.Equals("alliance_unlocked_notification")
            || bodyTextKey.Equals("province_up_soon_notification"))
        {
            _button._label.text = "alert_ok_button".Localize();
        }else
        {
            _button._label.text = "popup_province_up_button".Localize();
        }
    }

    public void InitUIFromCache(params object[] args)
    {
        // Expects the gold amount, level and body text key, in that order; with fewer than three
        // arguments it logs and leaves the popup unchanged.
        if (args.Length < 3)
        {
            Logger.LogUi(LogLevel.INFO, string.Format("LevelUp::InitUIFromCache() Not enough args recevied"));
            return;
        }

        UIEventListener.Get(_button.gameObject).onClick -= PremiumClicked;
        UIEventListener.Get(_button.gameObject).onClick += PremiumClicked;

        // Unboxing casts: the first two arguments must be boxed ints, or they throw.
        int goldAmount = (int) args[0];
        int level = (int) args[1];
        string bodyTextKey = (string) args[2];
        SetData(goldAmount, level, bodyTextKey);
        // Resets the button to normal, so a popup reused from the cache does not stay in a pressed
        // or busy state.
        _button.ForceState(UINetworkImageButton.State.kNormal);
        _button.OnNetworkActivityComplete();

        _advisorTex = ClientSingleton.Instance.AssetBundleManager.LoadAsset("commanderImages/advisor_bust_01", typeof(Texture2D)) as Texture2D;
        _advisorTexture.mainTexture = _advisorTex;
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
    }

    public void HideUI(OnAnimationCompleted callback)
    {
    }

    public void ReturnUIToCache()
    {
        // Releases the advisor texture loaded in InitUIFromCache through the same asset bundle
        // manager.
        if (_advisorTex != null)
        {
            ClientSingleton.Instance.AssetBundleManager.UnloadAsset(_advisorTex);
        }

        if (_bgTex1 != null)
            UnityEngine.Resources.UnloadAsset(_bgTex1);

        if (_bgTex2 != null)
            UnityEngine.Resources.UnloadAsset(_bgTex2);
        _button.OnNetworkActivityComplete();
    }
}
