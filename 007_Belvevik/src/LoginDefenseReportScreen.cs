/*
 * Popup that presents a login defense report built from a LoginReportData passed to
 * InitUIFromCache. Awoken creates a title, a defense report widget and a commanders/report list
 * widget once, and each init fills them again. Their reveal plays in sequence, driven by the
 * title's tween-finished callback. Update refreshes the attacker's grief shield countdown every
 * frame while that data is present. ReturnUIToCache fires LoginReportViewedEvent, releases the
 * loaded sound and atlas reference, and unloads this screen from the UI cache.
 */
using Belvevik.StateManager.API;
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.BattleReport.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Events;


public class LoginDefenseReportScreen : MediatedUi, IUIManaged
{

    public static readonly string RES_ID = "LoginDefenseReportScreen";

    [SerializeField] private TweenGroup _showHideTween = null;
    [SerializeField] private PrefabInstantiator _defeatedHolder = null;
    [SerializeField] private PrefabInstantiator _titleHolder = null;
    [SerializeField] private PrefabInstantiator _commandersAndReportListHolder = null;

    private LoginReportData _data;

    private DefenseReportTitle _title = null;
    private LoginDefenseReportWidget _defenseReportWidget = null;
    private CommandersAndReportListWidget _commandersReportsWidget = null;

    private AudioClip _openSfx;
    private UIAtlas _commanderHudAtlas;

    protected override void Awoken()
    {
        base.Awoken();

        _title = _titleHolder.InstantiatePrefab<DefenseReportTitle>();
        _defenseReportWidget = _defeatedHolder.InstantiatePrefab<LoginDefenseReportWidget>();
        // Both report widgets start hidden and are revealed by the title tween callbacks.
        _defenseReportWidget.gameObject.SetActive(false);

        _commandersReportsWidget = _commandersAndReportListHolder.InstantiatePrefab<CommandersAndReportListWidget>();
        _commandersReportsWidget.gameObject.SetActive(false);

    }

    /// <summary>
    /// Runs every frame, but does nothing until InitUIFromCache has stored data whose attacker has
    /// grief shield data.
    /// </summary>
    private void Update()
    {
        if (_data != null && _data.AttackerInfo != null && _data.AttackerInfo.griefShieldData != null)
        {
            _defenseReportWidget.UpdateTimeRemaining(_data.AttackerInfo.griefShieldData.ShieldDuration, _data.AttackerInfo.griefShieldData.TimeRemaining);
        }
    }

    public void InitUIFromCache(params object[] args)
    {
        // With no arguments, the earlier data and mediator are left unchanged.
        if (args.Length == 0)
        {
            return;
        }
            
        _data = (LoginReportData)args[0];
        // A mediator is created only when none is present, so an existing one is reused.
        if (_mediator == null)
        {
            _mediator = new LoginDefenseReportMediator();
        }

        // The atlas is fetched on every open and handed to the list widget; ReturnUIToCache clears
        // both references.
        _commanderHudAtlas = ClientSingleton.Instance.TextureManager.LoadOrGetAtlas("ngui_atlases/commander_hud_atlas");
        _commandersReportsWidget.SetCommanderHudAtlas(_commanderHudAtlas);

        _openSfx = ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/defense_result_01", typeof(AudioClip)) as AudioClip;

        _title.Init(_data.KeepDefended, 0.175f);
        
        // The defense widget gets data only when grief shield info exists. The mediator judges PvP
        // permission and level range from the attacker's kingdom level.
        if (_data.AttackerInfo != null && _data.AttackerInfo.griefShieldData != null)
        {
            bool canPvp = (_mediator as LoginDefenseReportMediator).IsPvpAgainstTargetAllowed(_data.AttackerInfo.kingdomInfo.Level);
            bool isInLevelRange = (_mediator as LoginDefenseReportMediator).IsAttackerInLevelRange(_data.AttackerInfo.kingdomInfo.Level);
            _defenseReportWidget.SetData(_data.AttackerInfo, isInLevelRange, canPvp);
        }

        _commandersReportsWidget.SetData(_data);

        // Removing before adding keeps a single subscription across repeated inits.
        _title.ShowHideTweenGroup.onFinished -= OnTitleShowHideComplete;
        _title.ShowHideTweenGroup.onFinished += OnTitleShowHideComplete;
    }


    public void ShowUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play();

        // The title shows first and the rest follows through OnTitleShowHideComplete.
        _title.ShowHideTweenGroup.Play();
        ClientSingleton.Instance.AudioManager.PlaySound(_openSfx);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);

        // Unsubscribing stops the reveal sequence from reacting to tweens while the screen hides.
        _title.ShowHideTweenGroup.onFinished -= OnTitleShowHideComplete;
    }

    public void ReturnUIToCache()
    {
        RemoveMediator();
        // Subscribers learn the report was viewed when the screen goes back to the cache.
        LoginDefenseReportScreenEvents.TriggerLoginReportViewedEvent();
        ClientSingleton.Instance.AssetBundleManager.UnloadAsset(_openSfx);
        _openSfx = null;

        _commandersReportsWidget.SetCommanderHudAtlas(null);
        _commanderHudAtlas = null;


        // This screen's cached entry is unloaded only after its sound and atlas have been
        // released.
        ClientSingleton.Instance.UIStateManager.UICacheManager.Unload(LoginDefenseReportScreen.RES_ID);
    }

    private bool _showDefenseReportOnComplete;
    /// <summary>
    /// For a keep that was not defended, the first finish (flag false) plays the title backwards
    /// and sets the flag; the finish of that reverse shows the defense widget and starts the list
    /// tween. For a defended keep, the first finish starts the list tween directly, and the defense
    /// widget stays hidden.
    /// </summary>
    private void OnTitleShowHideComplete(MonoBehaviour tweenGroup)
    {
        if (_showDefenseReportOnComplete)
        {
            _showDefenseReportOnComplete = false;
            _defenseReportWidget.Show();

            _commandersReportsWidget.ShowHideTween.Play();
        }
        else
        {
            if (!_data.KeepDefended)
            {
                _title.ShowHideTweenGroup.Play(false);

                _showDefenseReportOnComplete = true;
            }
            else
            {
                _commandersReportsWidget.ShowHideTween.Play();
            }
        }
    }
}
