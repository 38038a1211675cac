/*
 * Displays tournament leaderboards in two areas. The left side shows the selected tournament's
 * info, long description and rewards, above a tab strip with one tab per tournament segment. The
 * right side shows one of four leaderboard tables, chosen by request type and placement type. Data
 * arrives through the mediator. OnTournamentsUpdate flattens every tournament's segments into tabs
 * and asks for the first rankings. OnLeaderboardUpdate merges each page of rows into the shared
 * _rankingsData by position, then sorts and resets the view. Refreshes, paging and tab clicks are
 * all gated by RefreshInProgress. Awoken must run first, because it creates every widget and table
 * the other methods use.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Leaderboards;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model.Info;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Tournament = Belvevik.Kotr.Model.Platform.Tournament;

public class TournamentRankingView : RankingView
{
    /// <summary>
    /// Invoked by ViewAllianceMembersClicked with the alliance id; while it is null, pressing a
    /// row's members button does nothing.
    /// </summary>
    public LeaderboardsScreen.OnViewMembersPressedDelegate onViewMembersPressed;

    [SerializeField]
    private GameObject _leftGroup;

    [SerializeField]
    private UISprite _leftSideNetworkSpinner;

    [SerializeField]
    private PrefabInstantiator _tabHolder;

    [SerializeField]
    private PrefabInstantiator _infoHolder;

    [SerializeField]
    private PrefabInstantiator _rewardsHolder;

    [SerializeField]
    private PrefabInstantiator _descriptionHolder;

    [SerializeField]
    private GameObject _rightGroup;

    [SerializeField]
    private UILabel _noActiveTournamentsLabel;

    [SerializeField]
    private UILabel _tableTitleLabel;

    [SerializeField]
    private PrefabInstantiator _playerTableHolder;

    [SerializeField]
    private PrefabInstantiator _allianceTableHolder;

    [SerializeField]
    private PrefabInstantiator _playerMilestoneTableHolder;

    [SerializeField]
    private PrefabInstantiator _allianceMilestoneTableHolder;

    private TournamentInfoWidget _infoWidget;
    private TournamentLongDescription _longDescription;
    private TournamentRewardsWidget _rewardsWidget;
    private BelvevikScrollTabsWidget _dynamicTabWidget;
    /// <summary>
    /// Set by OnTournamentsUpdate; tab ids are looked up in its TournamentsDict, so tab clicks,
    /// CurrentLeaderboardType and SetHasRegisteredScore need it loaded first.
    /// </summary>
    private Belvevik.Kotr.Model.Platform.Tournaments _tournaments;
    /// <summary>
    /// Set by Refresh and cleared by OnTournamentsUpdate or ResetViewOnError; together with the
    /// base table flag it drives RefreshInProgress.
    /// </summary>
    private bool _tournamentsRequestInProgress;
    /// <summary>
    /// One entry per segment across all tournaments, so several tabs can share one tournament id
    /// and differ only in the segmentIndex held in args[0].
    /// </summary>
    private BelvevikTabData[] _tabData;
    /// <summary>
    /// Backing field; writes through DescriptionState also swap the panels, while direct writes to
    /// this field only reset the flag.
    /// </summary>
    private bool _descriptionState;
    private LeaderboardTable _playerScrollTable;
    private LeaderboardTable _allianceScrollTable;
    private LeaderboardTable _playerMilestoneScrollTable;
    private LeaderboardTable _allianceMilestoneScrollTable;

    /// <summary>
    /// Used as both the minimum and the maximum tab width, and CreateTabTitle shortens titles until
    /// they print within this width minus 60, that is 165.
    /// </summary>
    private float _tabWidth = 225;


    private static readonly string GLOBAL_LOC_KEY = "leaderboards_screen_GLOBAL";
    private static readonly string SINGLE_LOC_KEY = "leaderboards_screen_single";
    private static readonly string NO_SCORE_KEY = "leaderboards_screen_no_score";
    private static readonly string BANDING_LOC_KEY = "leaderboards_screen_banding_label";
    private static readonly string BANDING_UPPER_LOC_KEY = "leaderboards_screen_banding_above_label";
    private static readonly string NO_BANDING_LOC_KEY = "leaderboards_screen_nobanding_label";
    private static readonly string SINGLE_LABEL_LOC_KEY = "leaderboards_screen_single_label";
    private static readonly string ALLIANCE_LOC_KEY = "alliances_title";

    /// <summary>
    /// While either the tournament list or a table page is loading, Refresh, RefreshTab,
    /// GetMoreLeaderboardData and tab clicks all return without acting.
    /// </summary>
    public override bool RefreshInProgress
    {
        get
        {
            return _tournamentsRequestInProgress || _refreshTableInProgress;
        }
    }

    public override GameObject TableGroup
    {
        get
        {
            return _rightGroup;
        }
    }

    /// <summary>
    /// Setting it stores the flag and calls ActivateDescription, which swaps the table group and
    /// the long description.
    /// </summary>
    private bool DescriptionState
    {
        get
        {
            return _descriptionState;
        }
        set
        {
            _descriptionState = value;
            ActivateDescription(_descriptionState);
        }
    }

    /// <summary>
    /// Returns the segment index stored on the selected tab when it belongs to the tournament,
    /// otherwise on the first tab whose id matches the tournament, or -1 if none matches.
    /// </summary>
    private int GetSegmentIndex(Belvevik.Kotr.Model.Platform.Tournament tournament)
    {
        int index = -1;

        // The selected tab is checked first, so that among several tabs of one tournament the
        // chosen segment wins. For example, a tournament with two segments has tabs A/0 and A/1:
        // with A/1 selected this yields 1, and with another tournament's tab selected the loop
        // yields 0.
        BelvevikTabData selectedTab = _dynamicTabWidget.SelectedTabData;
        if (selectedTab.id.Equals(tournament.Id))
        {
            return ((TournamentTabData)selectedTab.args[0]).segmentIndex;
        }

        for (int i = 0; i < _tabData.Length; i++)
        {
            if (_tabData[i].id.Equals(tournament.Id))
            {
                index = ((TournamentTabData)_tabData[i].args[0]).segmentIndex;
                break;
            }
        }

        return index;
    }

    /// <summary>
    /// Sets the table title from the segment of the current tab and passes the rank to the rewards
    /// widget. When value is true, tournamentId must be in TournamentsDict and GetSegmentIndex must
    /// find a tab, since -1 is used directly as a list index.
    /// </summary>
    public void SetHasRegisteredScore(bool value, int rank, string tournamentId)
    {
        if (value)
        {
            Belvevik.Kotr.Model.Platform.Tournament tournament = _tournaments.TournamentsDict[tournamentId];
            Belvevik.Kotr.Model.Platform.TournamentSegment segment = tournament.Segments.Segments[GetSegmentIndex(tournament)];

            if (segment.Type == TournamentSegmentType.BANDING)
            {
                // A banding segment with a start but no end is an open upper band, so it gets the
                // "above" text with one number; every other banding segment needs both values.
                if (segment.StartValue.HasValue && !segment.EndValue.HasValue)
                {
                    _tableTitleLabel.text = string.Format(L10NUtils.Localize(BANDING_UPPER_LOC_KEY), L10NUtils.LocalizeNumber(segment.StartValue.Value));
                }
                else
                {
                    _tableTitleLabel.text = string.Format(L10NUtils.Localize(BANDING_LOC_KEY), L10NUtils.LocalizeNumber(segment.StartValue.Value), L10NUtils.LocalizeNumber(segment.EndValue.Value));
                }
            }
            else if (segment.Type == TournamentSegmentType.GLOBAL)
            {
                _tableTitleLabel.text = L10NUtils.Localize(NO_BANDING_LOC_KEY);
            }
            else
            {
                // The remaining segment types format the title with the start value only.
                _tableTitleLabel.text = string.Format(L10NUtils.Localize(SINGLE_LABEL_LOC_KEY), L10NUtils.LocalizeNumber(segment.StartValue.Value));
            }

            _tableTitleLabel.color = Color.white;
        }
        else
        {
            // Without a registered score the title turns red, but the rank is still passed on
            // below.
            _tableTitleLabel.text = L10NUtils.Localize(NO_SCORE_KEY);
            _tableTitleLabel.color = Utilities.KOTR_Red_Color;
        }

        // The rewards widget only ticks a reward for milestone tournaments with a rank above zero.
        _rewardsWidget.SetRank(rank);
    }

    protected override void Awoken()
    {
        base.Awoken();

        DontScrollUpPastPosition = 1;

        _tableColumnNetworkSpinner.gameObject.SetActive(false);

        _dynamicTabWidget = _tabHolder.InstantiatePrefab<BelvevikScrollTabsWidget>();
        // Removing before adding keeps at most one subscription of this handler on the widget.
        _dynamicTabWidget.onTabWidgetClick -= OnTournamentTabClick;
        _dynamicTabWidget.onTabWidgetClick += OnTournamentTabClick;
        _dynamicTabWidget.TabHeight = 40;
        // Equal minimum and maximum give every tab exactly _tabWidth.
        _dynamicTabWidget.MinTabWidth = _tabWidth;
        _dynamicTabWidget.MaxTabWidth = _tabWidth;
        _dynamicTabWidget.TabPadding = 10;
        _dynamicTabWidget.StartEndPadding = 10;
        _dynamicTabWidget.ClipToFitTab = false;
        _dynamicTabWidget.CenterTabs = true;
        _dynamicTabWidget.TabResourceId = TournamentTabWidget.RES_ID;
        _dynamicTabWidget.AutoScrollEnabled = true;

        _infoWidget = _infoHolder.InstantiatePrefab<TournamentInfoWidget>();
        _infoWidget.onNoTimeRemaining -= OnNoTimeRemaining;
        _infoWidget.onNoTimeRemaining += OnNoTimeRemaining;
        // The open and close buttons both route to the same toggle, so either one flips
        // DescriptionState.
        _infoWidget.GetLongDescriptionButton().onClick -= OnLongDescriptionClick;
        _infoWidget.GetLongDescriptionButton().onClick += OnLongDescriptionClick;
        _infoWidget.GetLongDescriptionCloseButton().onClick -= OnLongDescriptionClick;
        _infoWidget.GetLongDescriptionCloseButton().onClick += OnLongDescriptionClick;

        _longDescription = _descriptionHolder.InstantiatePrefab<TournamentLongDescription>();
        _longDescription.Text = string.Empty;
        _longDescription.gameObject.SetActive(false);

        _rewardsWidget = _rewardsHolder.InstantiatePrefab<TournamentRewardsWidget>();

        _playerScrollTable = _playerTableHolder.InstantiatePrefab<LeaderboardTable>();
        // The four tables share one size and differ only in row prefab; SetupForRequestType keeps
        // at most one of them active.
        _playerScrollTable.Init("TournamentPlayerRow", 450, 315, LeaderboardTable.BackgroundType.NORMAL);

        _allianceScrollTable = _allianceTableHolder.InstantiatePrefab<LeaderboardTable>();
        _allianceScrollTable.Init("TournamentAllianceRow", 450, 315, LeaderboardTable.BackgroundType.NORMAL);

        _playerMilestoneScrollTable = _playerMilestoneTableHolder.InstantiatePrefab<LeaderboardTable>();
        _playerMilestoneScrollTable.Init("TournamentPlayerMilestoneRow", 450, 315, LeaderboardTable.BackgroundType.NORMAL);

        _allianceMilestoneScrollTable = _allianceMilestoneTableHolder.InstantiatePrefab<LeaderboardTable>();
        _allianceMilestoneScrollTable.Init("TournamentAllianceMilestoneRow", 450, 315, LeaderboardTable.BackgroundType.NORMAL);

        // Starting with the regular player table ensures _scrollTable is set before anything reads
        // it.
        SetupForRequestType(LeaderboardRequestType.PLAYER, TournamentPlacementType.REGULAR);

        AddAlphaPanel(_leftGroup);
        AddAlphaPanel(_rightGroup);

        AddScrollListeners();

        // True shows both groups and hides the "no active tournaments" label until data arrives.
        SetForNoTournaments(true);
    }

    private void OnLongDescriptionClick(GameObject go)
    {
        DescriptionState = !DescriptionState;
    }

    /// <summary>
    /// The long description takes the place of the table group, and only one of the open and close
    /// buttons is visible at a time.
    /// </summary>
    private void ActivateDescription(bool on)
    {
        _rightGroup.SetActive(!on);
        _longDescription.gameObject.SetActive(on);
        _infoWidget.GetLongDescriptionButton().gameObject.SetActive(!on);
        _infoWidget.GetLongDescriptionCloseButton().gameObject.SetActive(on);
        _infoWidget.ResetInfoButton();
    }

    /// <summary>
    /// True shows both groups and hides the label, false does the reverse; the long description is
    /// hidden in both cases.
    /// </summary>
    private void SetForNoTournaments(bool hasTournaments)
    {
        _leftGroup.SetActive(hasTournaments);
        _rightGroup.SetActive(hasTournaments);
        _longDescription.gameObject.SetActive(false);
        _noActiveTournamentsLabel.gameObject.SetActive(!hasTournaments);
    }

    /// <summary>
    /// Resolves the selected tab's tournament on every read, so _tournaments must be loaded and
    /// hold the selected tab's id.
    /// </summary>
    private LeaderboardRequestType CurrentLeaderboardType
    {
        get
        {
            return _tournaments.TournamentsDict[_dynamicTabWidget.SelectedTabData.id].LeaderboardRequestType;
        }
    }

    public override void OnViewModeChangeHandler(LeaderboardsScreen.CurrentViewMode viewMode)
    {
        // Both groups go fully transparent before the base handler runs.
        UIPanel leftUiPanel = _leftGroup.GetComponent<UIPanel>();
        if (leftUiPanel != null)
        {
            leftUiPanel.alpha = 0.0f;
        }

        UIPanel rightUiPanel = _rightGroup.GetComponent<UIPanel>();
        if (rightUiPanel != null)
        {
            rightUiPanel.alpha = 0.0f;
        }

        if (viewMode == LeaderboardsScreen.CurrentViewMode.TOURNAMENT)
        {
            // Reset new tournament message value
            PlayerPrefs.SetInt(StatusDisplayHolder.NEW_TOURNAMENT_VIEWED_PLAYER_PREF_KEY, 1);
            // Writing prefs right away keeps the viewed flag even if the app stops before prefs
            // are saved otherwise.
            PlayerPrefs.Save();

            // The description is closed by writing the field directly, so ActivateDescription does
            // not run here; SetForNoTournaments already hides it.
            SetForNoTournaments(true);
            _longDescription.gameObject.SetActive(false);
            _descriptionState = false;
        }

        base.OnViewModeChangeHandler(viewMode);
    }

    /// <summary>
    /// Requests another page for the selected tab's tournament; SetTournamentTypeAlreadyKnown is
    /// called on the mediator before each page request.
    /// </summary>
    protected override void GetMoreLeaderboardData(int position, int count)
    {
        if (!RefreshInProgress)
        {
            base.GetMoreLeaderboardData(position, count);

            string tournamentId = _dynamicTabWidget.SelectedTabData.id;
            ((_mediator as TournamentRankingViewMediator)).SetTournamentTypeAlreadyKnown();
            ((_mediator as TournamentRankingViewMediator)).RequestTournamentRankings(tournamentId, position, count);
        }
    }

    /// <summary>
    /// The mediator is created once and reused on later calls.
    /// </summary>
    public override void InitWidgetMediator()
    {
        if (_mediator == null)
        {
            _mediator = new TournamentRankingViewMediator(this);
        }
    }

    public override void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    /// <summary>
    /// Reloads the tournament list: the flag and the left spinner stay on until OnTournamentsUpdate
    /// or ResetViewOnError clears them.
    /// </summary>
    protected override void Refresh()
    {
        if (!RefreshInProgress)
        {
            base.Refresh();
            _tournamentsRequestInProgress = true;

            FadePanelOut(_leftGroup);
            _leftSideNetworkSpinner.gameObject.SetActive(true);

            ((_mediator as TournamentRankingViewMediator)).RefreshData();
        }
    }

    /// <summary>
    /// Appends an empty row object and fills it through UpdateTournamentData, so the add and update
    /// paths share one field mapping.
    /// </summary>
    private void AddTournamentData(FixedSizeList<object> dataArr, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback)
    {
        LeaderboardRowData data = new LeaderboardRowData();
        dataArr.Add(data);
        UpdateTournamentData(dataArr, dataArr.Count - 1, row, userId, ourRow, selected, clickCallback);
    }

    private void UpdateTournamentData(FixedSizeList<object> dataArr, int index, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback)
    {
        // Every update resets the name, level, userID and map point to placeholders and takes
        // position, rank, movement, score and id from the ranking row.
        LeaderboardRowData data = (LeaderboardRowData)dataArr[index];

        data.position = row.Position;
        data.rank = row.Rank;
        data.movement = row.Delta;
        data.userID = string.Empty;
        data.playerName = "?";
        data.level = 0;
        data.mapPoint = null;
        data.canAttack = false;
        data.score = (long)Utilities.Round(row.Score);
        data.width = 450;
        data.height = 50;
        data.clickCallback = clickCallback;
        data.playersRow = ourRow;
        data.selected = ourRow;
        data.rowId = row.Id;
    }

    /// <summary>
    /// Appends an empty alliance row and fills it through UpdateTournamentAllianceData.
    /// </summary>
    private void AddTournamentAllianceData(FixedSizeList<object> dataArr, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback)
    {
        TournamentAllianceRowData data = new TournamentAllianceRowData();
        dataArr.Add(data);
        UpdateTournamentAllianceData(dataArr, dataArr.Count - 1, row, userId, ourRow, selected, clickCallback);
    }

    private void UpdateTournamentAllianceData(FixedSizeList<object> dataArr, int index, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback)
    {
        // Same mapping as the player row, plus clearing gotAllianceInfo and the members callback,
        // so the name and sigil stay as placeholders until UpdateAllianceInfoForRow fills them.
        TournamentAllianceRowData data = (TournamentAllianceRowData)dataArr[index];

        data.position = row.Position;
        data.rank = row.Rank;
        data.movement = row.Delta;
        data.userID = string.Empty;
        data.playerName = "?";
        data.level = 0;
        data.mapPoint = null;
        data.canAttack = false;
        data.score = (long)Utilities.Round(row.Score);
        data.width = 450;
        data.height = 50;
        data.clickCallback = clickCallback;
        data.playersRow = ourRow;
        data.selected = ourRow;
        data.rowId = row.Id;
        data.gotAllianceInfo = false;
        data.viewMembersCallback = null;
    }

    public void OnTournamentsUpdate(Belvevik.Kotr.Model.Platform.Tournaments tournaments)
    {
        _tournaments = tournaments;

        // The tab array is filled up to the sum of all segment counts, so TotalSegmentCount must
        // be at least that sum; tournaments with null Segments add no tabs.
        int segmentCount = tournaments.TotalSegmentCount;
        SetForNoTournaments(segmentCount > 0);
        if (segmentCount > 0)
        {
            _tabData = new BelvevikTabData[segmentCount];

            Belvevik.Kotr.Model.Platform.Tournament tournament = null;
            int dataIndex = 0;
            // For example, tournament A with two segments and B with one give tabs A/0, A/1 and
            // B/0 at dataIndex 0, 1 and 2.
            for (int j = 0, jcount = tournaments.TournamentList.Count; j < jcount; j++)
            {
                tournament = tournaments.TournamentList[j];

                int numSegments = tournament.Segments != null ? tournament.Segments.Segments.Count : 0;
                for (int i = 0; i < numSegments; i++)
                {
                    Belvevik.Kotr.Model.Platform.TournamentSegment segment = tournament.Segments.Segments[i];
                    _tabData[dataIndex] = new BelvevikTabData();
                    _tabData[dataIndex].id = tournament.Id;

                    _tabData[dataIndex].label = CreateTabTitle(tournament.Name, segment, tournament.LeaderboardRequestType == LeaderboardRequestType.ALLIANCE);

                    TournamentTabData data = new TournamentTabData();
                    data.runningMode = tournament.TimeInfo.RunningMode;

                    data.segmentIndex = i;
                    _tabData[dataIndex].args = new object[] { data };
                    dataIndex++;
                }
            }

            _dynamicTabWidget.Init(_tabData, 890);
            // The first tab is selected, while the left side and the first rankings below use
            // TournamentList[0].
            _dynamicTabWidget.SelectedIndex = 0;

            string tournamentId = tournaments.TournamentList[0].Id;
            tournament = tournaments.TournamentsDict[tournamentId];

            SetLeftSide(tournament);

            _tournamentsRequestInProgress = false;
            _leftSideNetworkSpinner.gameObject.SetActive(false);
            FadePanelIn(_leftGroup);

            ((_mediator as TournamentRankingViewMediator)).RequestInitialTournamentRankings(tournamentId);
        }
        else
        {
            // With no segments, both spinners and both loading flags are cleared and any pending
            // OnNetworkTimeout invoke is cancelled; a failure in that check is logged rather than
            // thrown.
            _leftSideNetworkSpinner.gameObject.SetActive(false);
            _tableColumnNetworkSpinner.gameObject.SetActive(false);
            _tournamentsRequestInProgress = false;
            _refreshTableInProgress = false;

            try
            {
                if (IsInvoking("OnNetworkTimeout"))
                {
                    CancelInvoke("OnNetworkTimeout");
                }
            }
            catch (System.Exception exception)
            {
                Belvevik.Lumberjack.Logger.LogUi(LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke (msg: {0})", exception.Message));
            }
        }
    }

    /// <summary>
    /// Only segments named "level" get a suffix and shortening; every other segment uses the plain
    /// tournament name.
    /// </summary>
    private string CreateTabTitle(string tournamentName, TournamentSegment segment, bool isAllianceTournament)
    {
        string titleName = string.Empty;
        if (!segment.Name.Equals("level"))
        {
            titleName = tournamentName;
            return titleName;
        }

        string shortTournamentName = string.Copy(tournamentName);
        UIFont font = _dynamicTabWidget.TabFont;
        Vector2 printedSize = Vector2.zero;
        // Each pass builds the title from the current short name and measures it with the tab
        // font. A title wider than 165 drops the last four characters and appends "...". For
        // example, an 18-character name becomes 14 characters plus "..." (17). The next pass also
        // removes those dots, so it becomes 13 plus "..." (16): after the first pass the title
        // shrinks by one character per pass.
        do
        {
            if (isAllianceTournament)
            {
                titleName = string.Format("{0} ({1})", shortTournamentName, L10NUtils.Localize(ALLIANCE_LOC_KEY));
            }
            else if (segment.Type == TournamentSegmentType.GLOBAL)
            {
                titleName = string.Format("{0} ({1})", shortTournamentName, L10NUtils.Localize(GLOBAL_LOC_KEY));
            }
            else if (segment.Type == TournamentSegmentType.SINGLE)
            {
                // SINGLE passes the raw start value to the localized format, while banding titles
                // use LocalizeNumber.
                titleName = string.Format("{0} {1}", shortTournamentName, string.Format(L10NUtils.Localize(SINGLE_LOC_KEY), segment.StartValue.Value));
            }
            else if (segment.Type == TournamentSegmentType.BANDING)
            {
                if (!segment.EndValue.HasValue)
                {
                    titleName = string.Format("{0} ({1}+)", shortTournamentName, L10NUtils.LocalizeNumber(segment.StartValue.Value));
                }
                else
                {
                    titleName = string.Format("{0} ({1}-{2})", shortTournamentName, L10NUtils.LocalizeNumber(segment.StartValue.Value), L10NUtils.LocalizeNumber(segment.EndValue.Value));
                }
            }
            else
            {
                titleName = shortTournamentName;
            }

            printedSize = font.CalculatePrintedSize(titleName, false, UIFont.SymbolStyle.None);
            if (printedSize.x > _tabWidth - 60)
            {
                // Once the name is four characters or fewer it cannot shrink further, so the loop
                // stops and returns the title even if it is still too wide.
                if (shortTournamentName.Length > 4)
                {
                    shortTournamentName = string.Format("{0}{1}", shortTournamentName.Substring(0, shortTournamentName.Length - 4), "...");
                }
                else
                {
                    break;
                }
            }
        } while (printedSize.x > _tabWidth - 60);

        return titleName;
    }

    private void SetLeftSide(Belvevik.Kotr.Model.Platform.Tournament tournament)
    {
        _infoWidget.Init(tournament);
        _longDescription.Text = tournament.LongDescription;
        // Rewards come from the tournament's selected segment tab, and milestone tournaments
        // list their rewards in reverse rank order.
        _rewardsWidget.SetData(tournament.Segments.Segments[GetSegmentIndex(tournament)].Rewards, tournament.PlacementType == TournamentPlacementType.MILESTONE);
    }

    /// <summary>
    /// The id is a tournament id, so the left side and rankings follow the tournament, while the
    /// segment comes from the now-selected tab. The description is closed through the property, so
    /// the panels swap back.
    /// </summary>
    private void OnTournamentTabClick(GameObject go, string id)
    {
        if (RefreshInProgress)
        {
            return;
        }

        _infoWidget.ResetInfoButton();
        DescriptionState = false;

        SetLeftSide(_tournaments.TournamentsDict[id]);
        RefreshTab(id);
    }

    /// <summary>
    /// Calls base.Refresh directly instead of this class's Refresh, so the tournament list is not
    /// reloaded and the left spinner stays hidden.
    /// </summary>
    private void RefreshTab(string tournamentId)
    {
        if (!RefreshInProgress)
        {
            base.Refresh();
            ((_mediator as TournamentRankingViewMediator)).RequestInitialTournamentRankings(tournamentId);
        }
    }

    public override void OnLeaderboardUpdate(LeaderboardData leaderboard, int ourPosition)
    {
        // The oldest rows are trimmed so the total stays within MAX_ROW_COUNT. For example, with a
        // limit of 100, 90 rows held and 20 arriving, 10 rows are removed. If the new page starts
        // above the first held position, the rows are taken from the end, otherwise from the
        // start.
        if (_rankingsData.Count + leaderboard.tournament.Results.Count >= MAX_ROW_COUNT)
        {
            int overflowAmount = (_rankingsData.Count + leaderboard.tournament.Results.Count) - MAX_ROW_COUNT;
            bool fromTop = leaderboard.tournament.Results[0].Position < GetPositionAtIndex(_rankingsData, 0);
            for (int i = 0; i < overflowAmount && _rankingsData.Count > 0; i++)
            {
                _rankingsData.RemoveAt(fromTop ? _rankingsData.Count - 1 : 0);
            }
        }

        foreach (RankingRow row in leaderboard.tournament.Results)
        {
            // Rows are matched by position: existing ones are updated in place and new ones
            // appended. Rows are only written when the current type is PLAYER or ALLIANCE.
            int dataIndex = _rankingsData.FindIndex((object obj) => {return row.Position == ((LeaderboardRowData)obj).position;});
            if (dataIndex != -1)
            {
                if (CurrentLeaderboardType == LeaderboardRequestType.PLAYER)
                {
                    UpdateTournamentData(_rankingsData, dataIndex, row, row.Id, row.Position == ourPosition, ((row.Position - 1) == _selectedIndex), OnScrollRowClick);
                }
                else if (CurrentLeaderboardType == LeaderboardRequestType.ALLIANCE)
                {
                    UpdateTournamentAllianceData(_rankingsData, dataIndex, row, row.Id, row.Position == ourPosition, ((row.Position - 1) == _selectedIndex), OnScrollRowClick);
                }
            }
            else
            {
                if (CurrentLeaderboardType == LeaderboardRequestType.PLAYER)
                {
                    AddTournamentData(_rankingsData, row, row.Id, row.Position == ourPosition, false, OnScrollRowClick);
                }
                else if (CurrentLeaderboardType == LeaderboardRequestType.ALLIANCE)
                {
                    AddTournamentAllianceData(_rankingsData, row, row.Id, row.Position == ourPosition, false, OnScrollRowClick);
                }
            }
        }

        // We wait till new list is loaded to sort so there aren't unnecessary intermediate updates to UI which might cause disruptive scrolling
        SortData();

        ResetView();
    }

    public void ResetView()
    {
        ResetLeaderboardState();
    }

    /// <summary>
    /// Closes the description through the field, not the property, so ActivateDescription is not
    /// run and the right group is not re-shown here.
    /// </summary>
    public override void ResetLeaderboardState()
    {
        base.ResetLeaderboardState();
        _longDescription.gameObject.SetActive(false);
        _descriptionState = false;
        CheckReadyForInput();
    }

    /// <summary>
    /// When the info widget reports no time left, the whole tournament list is reloaded.
    /// </summary>
    private void OnNoTimeRemaining(GameObject go)
    {
        Refresh();
    }

    /// <summary>
    /// After the base handling, the tournament-list flag is also cleared so RefreshInProgress can
    /// become false.
    /// </summary>
    public override void ResetViewOnError()
    {
        base.ResetViewOnError();
        _tournamentsRequestInProgress = false;
        CheckReadyForInput();
    }

    /// <summary>
    /// Empty in this class, so every CheckReadyForInput call made here or in the base does nothing.
    /// </summary>
    protected override void CheckReadyForInput()
    {
    }

    /// <summary>
    /// Empties the shared row list and pushes the empty list to whichever table is current.
    /// </summary>
    private void ClearCurrentScrollTable()
    {
        _rankingsData.Clear();
        if (_scrollTable != null)
        {
            _scrollTable.Table.SetDataList(_rankingsData);
        }
    }

    /// <summary>
    /// The first clear empties the outgoing table, and its listeners are removed before the switch.
    /// PLAYER or ALLIANCE combined with REGULAR, or with any other placement (which counts as
    /// milestone), picks one of the four tables.
    /// </summary>
    public void SetupForRequestType(LeaderboardRequestType type, TournamentPlacementType placementType)
    {
        ClearCurrentScrollTable();

        if (_scrollTable != null)
        {
            RemoveScrollListeners();
        }

        _playerScrollTable.gameObject.SetActive(type == LeaderboardRequestType.PLAYER && placementType == TournamentPlacementType.REGULAR);
        _allianceScrollTable.gameObject.SetActive(type == LeaderboardRequestType.ALLIANCE && placementType == TournamentPlacementType.REGULAR);

        _playerMilestoneScrollTable.gameObject.SetActive(type == LeaderboardRequestType.PLAYER && placementType == TournamentPlacementType.MILESTONE);
        _allianceMilestoneScrollTable.gameObject.SetActive(type == LeaderboardRequestType.ALLIANCE && placementType == TournamentPlacementType.MILESTONE);

        if (placementType == TournamentPlacementType.REGULAR) 
        {
            _scrollTable = type == LeaderboardRequestType.PLAYER ? _playerScrollTable : _allianceScrollTable;
        }
        else 
        {
            _scrollTable = type == LeaderboardRequestType.PLAYER ? _playerMilestoneScrollTable : _allianceMilestoneScrollTable;
        }

        // The second clear pushes the empty list to the newly chosen table before its listeners
        // are added.
        ClearCurrentScrollTable();

        AddScrollListeners();
    }

    /// <summary>
    /// Looks in the top-three rows first, then in the main rankings. An unknown alliance id returns
    /// with no change; otherwise only the matching table element is redrawn.
    /// </summary>
    public void UpdateAllianceInfoForRow(string allianceId, AllianceInfo info)
    {
        int index = GetIndexForRow(_topThreeData, allianceId);
        if (index == -1)
        {
            index = GetIndexForRow(_rankingsData, allianceId);

            if (index == -1)
            {
                return;
            }

            TournamentAllianceRowData rowData = (TournamentAllianceRowData)_rankingsData[index];
            UpdateLeaderboardAllianceData(rowData, allianceId, info);

            if (_scrollTable != null && _scrollTable.Table != null)
            {
                _scrollTable.Table.UpdateElement(_rankingsData[index], index);
            }
            return;
        }

        TournamentAllianceRowData topRowData = (TournamentAllianceRowData)_topThreeData[index];
        UpdateLeaderboardAllianceData(topRowData, allianceId, info);

        if (_scrollTable != null && _scrollTable.Table != null)
        {
            _topThreeTable.Table.UpdateElement(_topThreeData[index], index);
        }
    }

    private void UpdateLeaderboardAllianceData(TournamentAllianceRowData data, string allianceId, AllianceInfo info)
    {
        // The first listed member becomes the row's userID, and gotAllianceInfo stays false when
        // the info is a default value.
        if (info.Members != null && info.Members.Count > 0)
        {
            data.userID = info.Members[0];
        }

        data.gotAllianceInfo = !info.IsDefault;
        data.sigil = info.Sigil;
        data.playerName = info.Name;
        data.viewMembersCallback = new LeaderboardsScreen.OnViewMembersPressedDelegate(ViewAllianceMembersClicked);
    }

    /// <summary>
    /// Forwards the alliance id to onViewMembersPressed when a handler is set.
    /// </summary>
    private void ViewAllianceMembersClicked(string allianceId)
    {
        if (onViewMembersPressed != null)
        {
            onViewMembersPressed(allianceId);
        }
    }
}
