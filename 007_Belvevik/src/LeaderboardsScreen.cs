/*
 * Leaderboards screen that hosts four ranking views and switches between them by CurrentViewMode,
 * with MY_LEVEL and PLAYER sharing the player-level view and ALLIANCEMEMBERS keeping the Alliances
 * tab checked. Awake creates the views and subscribes to the static leaderboard and screen-history
 * events. Each mode change goes through SetView, which activates the matching view and pushes a
 * history state whose id is the mode's integer value, and is then announced through
 * TriggerOnViewModeChanged. InitUIFromCache must precede ShowUI, which reads the mode it stores,
 * and tab or member clicks are refused while any view is refreshing.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using System;

public class LeaderboardsScreen : MonoBehaviour, IUIManaged
{
    private static readonly string RES_ID = "LeaderboardsScreen";
    /// <summary>
    /// Values are distinct powers of two (1, 2, 4, 8, 16), cast to and from the int id of
    /// HistoryState.
    /// </summary>
    public enum CurrentViewMode
    {
        MY_LEVEL = (1 << 0),
        PLAYER = (1 << 1),
        ALLIANCES = (1 << 2),
        ALLIANCEMEMBERS = (1 << 3),
        TOURNAMENT = (1 << 4)
    }

    /// <summary>
    /// Passed as the first element of InitUIFromCache's args to choose the starting mode and
    /// alliance.
    /// </summary>
    public struct LeaderboardsScreenArgs
    {
        public CurrentViewMode mode;
        public string allianceId;
    }

    /* Delegates */
    public delegate void OnViewMembersPressedDelegate(string allianceId);

    /* Private Members */
    [SerializeField]
    private UIEventListener _closeButton;
    [SerializeField]
    private UIEventListener _tabLevelButton;
    [SerializeField]
    private UIEventListener _tabPlayerButton;
    [SerializeField]
    private UIEventListener _tabAlliancesButton;
    [SerializeField]
    private UIEventListener _tabTournamentButton;
    [SerializeField]
    private GameObject _viewHolder;

    [SerializeField]
    private TweenGroup _showHideTween;

    private IUIStateManager _stateManager;
    private CachedUIMediatorManager _cacheMediatorManager;

    private string _allianceToView;
    private CurrentViewMode _mode;

    /// <summary>
    /// Holds the mode and alliance from the latest InitUIFromCache; ShowUI reads its mode.
    /// </summary>
    private LeaderboardsScreenArgs _args = new LeaderboardsScreenArgs();

    private PlayerLevelRankingView _playerLevelRankingView;
    private AlliancesRankingView _alliancesRankingView;
    private AllianceMembersView _allianceMembersView;
    private TournamentRankingView _tournamentRankingView;

    /* Public Properties */
    public CurrentViewMode Mode
    {
        get
        {
            return _mode;
        }
        set
        {
            // Assigning the current mode again does nothing: no history state is pushed and no
            // event is raised.
            if (_mode != value)
            {
                _mode = value;
                SetView();
                Belvevik.Kotr.Events.Leaderboards.TriggerOnViewModeChanged(_mode);
            }
        }
    }

    /* Private Methods */
    protected void Awake()
    {
        // Each handler is removed before it is added so it is registered only once.
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _closeButton.onClick -= OnCloseClick;
        _closeButton.onClick += OnCloseClick;
        _tabLevelButton.onClick -= OnLevelTabClick;
        _tabLevelButton.onClick += OnLevelTabClick;
        _tabPlayerButton.onClick -= OnPlayerTabClick;
        _tabPlayerButton.onClick += OnPlayerTabClick;
        _tabAlliancesButton.onClick -= OnAlliancesTabClick;
        _tabAlliancesButton.onClick += OnAlliancesTabClick;
        _tabTournamentButton.onClick -= OnTournamentTabClick;
        _tabTournamentButton.onClick += OnTournamentTabClick;

        // The views are created once per screen under _viewHolder; the alliance and tournament
        // views both send their view-members request to OnViewMembersPressed.
        _playerLevelRankingView = Utilities.InstantiatePrefab("PlayerLevelRankingView", _viewHolder, true).GetComponent<PlayerLevelRankingView>();
        _alliancesRankingView = Utilities.InstantiatePrefab("AlliancesRankingView", _viewHolder, true).GetComponent<AlliancesRankingView>();
        _alliancesRankingView.onViewMembersPressed += OnViewMembersPressed;
        _allianceMembersView = Utilities.InstantiatePrefab("AllianceMembersView", _viewHolder, true).GetComponent<AllianceMembersView>();
        _tournamentRankingView = Utilities.InstantiatePrefab("TournamentRankingView", _viewHolder, true).GetComponent<TournamentRankingView>();
        _tournamentRankingView.onViewMembersPressed += OnViewMembersPressed;

        _cacheMediatorManager = gameObject.GetComponent<CachedUIMediatorManager>();
        _cacheMediatorManager.InitWidgetList();

        Belvevik.Kotr.Events.Leaderboards.OnChangeViewModeDelegate -= OnChangeViewMode;
        Belvevik.Kotr.Events.Leaderboards.OnChangeViewModeDelegate += OnChangeViewMode;

        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate -= OnScreenStateChanged;
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate += OnScreenStateChanged;
    }

    /// <summary>
    /// The static events would otherwise keep calling this destroyed screen.
    /// </summary>
    private void OnDestroy()
    {
        Belvevik.Kotr.Events.Leaderboards.OnChangeViewModeDelegate -= OnChangeViewMode;
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate -= OnScreenStateChanged;
    }

    private void OnScreenStateChanged(string resourceId, bool added, HistoryState oldState, HistoryState newState, int stateSizeRemaining)
    {
        // Reacts only when a history entry of this screen is removed and the remaining state is
        // valid.
        if (!added && resourceId.Equals(RES_ID) && newState.IsValid())
        {
            CurrentViewMode oldViewMode = (CurrentViewMode)oldState.id;
            CurrentViewMode currentViewMode = (CurrentViewMode)newState.id;

            // Going back from ALLIANCEMEMBERS (8) to ALLIANCES (4) returns to the alliance list;
            // any other step, e.g. PLAYER to MY_LEVEL, closes the whole screen.
            if (oldViewMode == CurrentViewMode.ALLIANCEMEMBERS && currentViewMode == CurrentViewMode.ALLIANCES)
            {
                Mode = (CurrentViewMode)newState.id;
            }
            else
            {
                _stateManager.HideUI(gameObject);
            }
        }
    }

    private void OnChangeViewMode(CurrentViewMode viewMode)
    {
        // Unlike the Mode setter, this always applies the view, pushes a history state and raises
        // the changed event, even when the mode is unchanged.
        _mode = viewMode;
        SetView();
        Belvevik.Kotr.Events.Leaderboards.TriggerOnViewModeChanged(_mode);
    }

    private void OnCloseClick(GameObject go)
    {
        _stateManager.HideUI(gameObject);
    }

    /// <summary>
    /// Checks the tab for the given mode and unchecks the rest; also used to undo a refused tab
    /// click.
    /// </summary>
    private void UpdateTabState(CurrentViewMode newViewMode)
    {
        _tabLevelButton.gameObject.GetComponent<RadioButton>().isChecked = newViewMode == CurrentViewMode.MY_LEVEL;
        _tabPlayerButton.gameObject.GetComponent<RadioButton>().isChecked = newViewMode == CurrentViewMode.PLAYER;
        _tabAlliancesButton.gameObject.GetComponent<RadioButton>().isChecked = newViewMode == CurrentViewMode.ALLIANCES || newViewMode == CurrentViewMode.ALLIANCEMEMBERS;
        _tabTournamentButton.gameObject.GetComponent<RadioButton>().isChecked = newViewMode == CurrentViewMode.TOURNAMENT;
    }

    private void OnLevelTabClick(GameObject go)
    {
        // While any view is refreshing, the click is undone by rechecking the current mode's tab
        // and the mode stays as it is; the other tab handlers and OnViewMembersPressed do the
        // same.
        if (IsNetworkRequestInProgress())
        {
            UpdateTabState(Mode);
            return;
        }
        Mode = CurrentViewMode.MY_LEVEL;
    }

    private void OnPlayerTabClick(GameObject go)
    {
        if (IsNetworkRequestInProgress())
        {
            UpdateTabState(Mode);
            return;
        }
        Mode = CurrentViewMode.PLAYER;
    }

    private void OnAlliancesTabClick(GameObject go)
    {
        if (IsNetworkRequestInProgress())
        {
            UpdateTabState(Mode);
            return;
        }
        Mode = CurrentViewMode.ALLIANCES;
    }

    private void OnTournamentTabClick(GameObject go)
    {
        if (IsNetworkRequestInProgress())
        {
            UpdateTabState(Mode);
            return;
        }
        Mode = CurrentViewMode.TOURNAMENT;
    }

    private void OnViewMembersPressed(string allianceId)
    {
        if (IsNetworkRequestInProgress())
        {
            UpdateTabState(Mode);
            return;
        }
        // The id must be stored before Mode is set, because ShowAllianceMembersView hands it to
        // the members view.
        _allianceToView = allianceId;
        Mode = CurrentViewMode.ALLIANCEMEMBERS;
    }

    private void SetView()
    {
        switch (Mode)
        {
            case CurrentViewMode.MY_LEVEL:
                ShowMyLevelView();
                break;
            case CurrentViewMode.ALLIANCES:
                ShowAlliancesView();
                break;
            case CurrentViewMode.ALLIANCEMEMBERS:
                ShowAllianceMembersView();
                break;
            case CurrentViewMode.TOURNAMENT:
                ShowTournamentView();
                break;
            // PLAYER and any value not listed above fall through to the player view.
            default:
                ShowPlayerView();
                break;
        }
        // Pushed after the view switch with the mode as its id and no args, so the history handler
        // can cast the id back to a mode.
        HistoryState state = new HistoryState((int)Mode);
        state.args = null;
        _stateManager.PushTopmostScreenState(state);
    }

    private void HideOldView(CurrentViewMode newViewMode)
    {
        UpdateTabState(newViewMode);
        // Activates only the view for the new mode and deactivates the others.
        _playerLevelRankingView.gameObject.SetActive(newViewMode == CurrentViewMode.MY_LEVEL || newViewMode == CurrentViewMode.PLAYER);
        _alliancesRankingView.gameObject.SetActive(newViewMode == CurrentViewMode.ALLIANCES);
        _allianceMembersView.gameObject.SetActive(newViewMode == CurrentViewMode.ALLIANCEMEMBERS);
        _tournamentRankingView.gameObject.SetActive(newViewMode == CurrentViewMode.TOURNAMENT);
    }

    /// <summary>
    /// ShowMyLevelView and ShowPlayerView activate the same view object and differ only in the mode
    /// and tab they set.
    /// </summary>
    private void ShowMyLevelView()
    {
        _mode = CurrentViewMode.MY_LEVEL;
        HideOldView(_mode);
        _playerLevelRankingView.gameObject.SetActive(true);
    }

    private void ShowAlliancesView()
    {
        _mode = CurrentViewMode.ALLIANCES;
        HideOldView(_mode);
        _alliancesRankingView.gameObject.SetActive(true);
    }

    private void ShowAllianceMembersView()
    {
        _mode = CurrentViewMode.ALLIANCEMEMBERS;
        HideOldView(_mode);
        _allianceMembersView.AllianceToViewId = _allianceToView;
        _alliancesRankingView.gameObject.SetActive(false);
        _allianceMembersView.gameObject.SetActive(true);
    }

    private void ShowTournamentView()
    {
        _mode = CurrentViewMode.TOURNAMENT;
        HideOldView(_mode);
        _tournamentRankingView.gameObject.SetActive(true);
    }

    private void ShowPlayerView()
    {
        _mode = CurrentViewMode.PLAYER;
        HideOldView(_mode);
        _playerLevelRankingView.gameObject.SetActive(true);
    }

    private bool IsNetworkRequestInProgress()
    {
        // True while any of the four views reports a refresh in progress.
        return _playerLevelRankingView.RefreshInProgress || _allianceMembersView.RefreshInProgress || _alliancesRankingView.RefreshInProgress || _tournamentRankingView.RefreshInProgress;
    }

    #region IUIManaged
    public void InitUIFromCache(params object[] args)
    {
        // args[0] is unboxed as LeaderboardsScreenArgs, so any other type throws
        // InvalidCastException; with no args the screen starts in PLAYER mode with an empty
        // alliance id.
        if (args.Length > 0)
        {
            _args = (LeaderboardsScreenArgs)args[0];
            _allianceToView = _args.allianceId;
        }
        else
        {
            _args.mode = CurrentViewMode.PLAYER;
            _args.allianceId = string.Empty;
            _allianceToView = string.Empty;
        }

        // Views are toggled directly here, without SetView, so no history state is pushed and
        // _mode is not set until ShowUI.
        _playerLevelRankingView.gameObject.SetActive(_args.mode == CurrentViewMode.MY_LEVEL || _args.mode == CurrentViewMode.PLAYER);
        _alliancesRankingView.gameObject.SetActive(_args.mode == CurrentViewMode.ALLIANCES);
        _allianceMembersView.gameObject.SetActive(_args.mode == CurrentViewMode.ALLIANCEMEMBERS);
        _tournamentRankingView.gameObject.SetActive(_args.mode == CurrentViewMode.TOURNAMENT);

        _cacheMediatorManager.CreateMediators();
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // Raising this static event reaches OnChangeViewMode on this screen, which applies the
        // stored mode, pushes its history state and announces it.
        Belvevik.Kotr.Events.Leaderboards.TriggerChangeViewMode(_args.mode);
        // Rebinds the callback's target and method as the tween group's completion delegate type
        // so it runs through onFinished; ShowUI plays with true, HideUI with false.
        _showHideTween.onFinished = Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method) as TweenGroup.AllTweensCompleted;
        _showHideTween.Play(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {

        // Every view's leaderboard state is reset before the hide tween starts.
        _playerLevelRankingView.ResetLeaderboardState();
        _allianceMembersView.ResetLeaderboardState();
        _alliancesRankingView.ResetLeaderboardState();
        _tournamentRankingView.ResetLeaderboardState();

        _showHideTween.onFinished = Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method) as TweenGroup.AllTweensCompleted;
        _showHideTween.Play(false);
    }

    public void ReturnUIToCache()
    {
        // Paired with the CreateMediators call in InitUIFromCache.
        _cacheMediatorManager.ResetMediators();
    }
    #endregion
}
