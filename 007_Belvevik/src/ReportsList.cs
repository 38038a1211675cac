/*
 * Controls the reports and news window, which the UI state manager drives through IUIManaged.
 * InitUIFromCache prepares the window on every open, ShowUI and HideUI play the tween forwards or
 * backwards, and ReturnUIToCache releases what the open acquired. Radio buttons switch between the
 * game news view and the battle/scout report view, and they set the report filter. While the
 * window is open, it listens for other screens being hidden, so it can refresh reports or news
 * when a detail screen closes over it. The view mode passed on open also decides whether the
 * viewed event fires later.
 */
using Belvevik.StateManager.API;
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.Client.Events;
using Belvevik.Kotr.Events;
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;

[RequireComponent(typeof(CachedUIMediatorManager))]
public class ReportsList : MonoBehaviour, IUIManaged
{
    /// <summary>
    /// This is the resource id the state manager uses for this screen.
    /// </summary>
    public static readonly string RES_ID = "ReportsList";

    public enum ViewMode
    {
        WELCOME_NEWS,
        GAME_NEWS,
        REPORTS
    }

    [SerializeField]
    private RadioButton _allReportsButton;
    [SerializeField]
    private RadioButton _attackReportsButton;
    [SerializeField]
    private RadioButton _defenseReportsButton;
    [SerializeField]
    private RadioButton _scoutReportsButton;
    [SerializeField]
    private RadioButton _gameNewsButton;
    [SerializeField]
    private UIImageButton _confirmButton;
    [SerializeField]
    private TweenGroup _showHideTween;
    [SerializeField]
    private GameNewsView _newsView;
    [SerializeField]
    private BattleScoutReportView _reportsView;
    [SerializeField]
    private GameObject _welcomeGroup;
    [SerializeField]
    private GameObject _normalGroup;
    [SerializeField]
    private UIImageButton _closeButton;

    private IUIStateManager _stateManager;
    private CachedUIMediatorManager _cacheMediatorManager;
    /// <summary>
    /// Stored by InitUIFromCache so that ReturnUIToCache knows whether the window was opened as
    /// welcome news.
    /// </summary>
    private ViewMode _viewModeUsed;

    /// <summary>
    /// Loaded on each open and unloaded on each return to cache. The reports view uses it in
    /// between.
    /// </summary>
    private UIAtlas _battleReportAtlas;

    /// <summary>
    /// The radio button and click handlers are attached once for the component's lifetime. The
    /// UI-hidden handler, by contrast, is tied to each open/close cycle.
    /// </summary>
    private void Awake()
    {
        _allReportsButton.onStateChange += FilterChanged;
        _attackReportsButton.onStateChange += FilterChanged;
        _defenseReportsButton.onStateChange += FilterChanged;
        _scoutReportsButton.onStateChange += FilterChanged;
        _gameNewsButton.onStateChange += FilterChanged;

        _stateManager = ClientSingleton.Instance.UIStateManager;
        _cacheMediatorManager = gameObject.GetComponent<CachedUIMediatorManager>();
        _cacheMediatorManager.InitWidgetList();

        // Events
        UIEventListener.Get(_closeButton.gameObject).onClick += CloseClick;
        UIEventListener.Get(_confirmButton.gameObject).onClick += CloseClick;
    }

    private void OnDestroy()
    {
        _allReportsButton.onStateChange -= FilterChanged;
        _attackReportsButton.onStateChange -= FilterChanged;
        _defenseReportsButton.onStateChange -= FilterChanged;
        _scoutReportsButton.onStateChange -= FilterChanged;
        _gameNewsButton.onStateChange -= FilterChanged;

        // Events
        UIEventListener.Get(_closeButton.gameObject).onClick -= CloseClick;
        UIEventListener.Get(_confirmButton.gameObject).onClick -= CloseClick;
    }

    private void OnUIHidden(string resId, string resIdOnTop)
    {
        // Reacts to detail screens closing over this one. A battle or scout report refreshes the
        // report list, and game news refreshes and resets the news view. Other screens are
        // ignored.
        if (BattleReportUI.RES_ID.Equals(resId) || ScoutingScreen.RES_ID.Equals(resId))
        {
            // When battle report or scout report is viewed, update that report to be read OR add a new unread scout report (scouting from battle report only)
            _reportsView.UpdateReports();
        }
        else if (GameNewsScreen.RES_ID.Equals(resId))
        {
            _newsView.UpdateGameNewsandReset();
        }
    }

    private void FilterChanged(bool on, RadioButton button)
    {
        // Calls for a button turning off are ignored.
        if (on)
        {
            // The game news button shows the news view. Every other button shows the report view.
            _newsView.gameObject.SetActive(button == _gameNewsButton);
            _reportsView.gameObject.SetActive(button != _gameNewsButton);

            // A report filter is set only while the report view is active. Otherwise the news view
            // is refreshed.
            if (_reportsView.gameObject.activeSelf)
            {
                // Filter list
                if (button == _allReportsButton)
                {
                    _reportsView.Filter = BattleScoutReportView.ReportFilterMode.ALL;
                }
                else if (button == _attackReportsButton)
                {
                    _reportsView.Filter = BattleScoutReportView.ReportFilterMode.ATTACK;
                }
                else if (button == _defenseReportsButton)
                {
                    _reportsView.Filter = BattleScoutReportView.ReportFilterMode.DEFENSE;
                }
                else if (button == _scoutReportsButton)
                {
                    _reportsView.Filter = BattleScoutReportView.ReportFilterMode.SCOUT;
                }
            }
            else
            {
                _newsView.Refresh();
            }
        }
    }

    private void CloseClick(GameObject go)
    {
        _stateManager.HideUI(gameObject);
    }

    #region IUIManaged
    public void InitUIFromCache(params object[] args)
    {
        // Removing before adding keeps exactly one subscription across repeated opens.
        // ReturnUIToCache removes it again.
        UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
        UIStateManagerEvents.OnUIHiddenDelegate += OnUIHidden;

        // The atlas is loaded from the asset bundle as a GameObject, and its UIAtlas component is
        // taken from it.
        _battleReportAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/battle_report_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
        _reportsView.BattleReportAtlas = _battleReportAtlas;

        _cacheMediatorManager.CreateMediators();

        // Exactly one argument is read as a ViewMode. With no arguments or more than one, the
        // window opens in REPORTS mode on the all-reports filter.
        if (args.Length == 1)
        {
            ViewMode viewMode = (ViewMode)args[0];

            _viewModeUsed = viewMode;

            // Welcome news uses its own group, and both other modes use the normal group.
            _welcomeGroup.SetActive(viewMode == ViewMode.WELCOME_NEWS);
            _normalGroup.SetActive(viewMode != ViewMode.WELCOME_NEWS);

            // WELCOME_NEWS and GAME_NEWS both check the game news button.
            if (viewMode == ViewMode.REPORTS)
            {
                _allReportsButton.isChecked = true;
            }
            else
            {
                _gameNewsButton.isChecked = true;
            }

            // Visibility is also set directly from the mode: the news view for both news modes,
            // and the report view for REPORTS.
            _newsView.gameObject.SetActive(viewMode == ViewMode.WELCOME_NEWS || viewMode == ViewMode.GAME_NEWS);
            _reportsView.gameObject.SetActive(viewMode == ViewMode.REPORTS);
        }
        else
        {
            _viewModeUsed = ViewMode.REPORTS;

            _welcomeGroup.SetActive(false);
            _normalGroup.SetActive(true);
            _newsView.gameObject.SetActive(false);
            _reportsView.gameObject.SetActive(true);

            _allReportsButton.isChecked = true;
        }
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // The state manager's callback is rebuilt as a TweenGroup completion delegate from the
        // same target and method, so it runs when the tween finishes.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method); ;
        _showHideTween.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
    }

    public void ReturnUIToCache()
    {
        // Teardown mirrors InitUIFromCache. The view drops its atlas before the atlas is unloaded,
        // and then the mediators are reset.
        _reportsView.ClearAtlas();
        TextureManager.UnloadUIAtlas(_battleReportAtlas);
        _cacheMediatorManager.ResetMediators();

        //Trigger viewed game news event only when viewing with a login event
        if (_viewModeUsed == ViewMode.WELCOME_NEWS)
        {
            ReportsListScreenEvents.TriggerReportsListViewedEvent();
        }

        // Once unsubscribed, the window stops reacting to hidden screens while it sits in the
        // cache.
        UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
    }

    #endregion
}
