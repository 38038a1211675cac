/*
 * Shows the alliance leaderboard as a single column built when the view wakes: a header with a
 * create-alliance button, a three-row top table and a scrolling table. Leaderboard pages arrive in
 * OnLeaderboardUpdate. It turns battle-rating rankings into AllianceRowData rows, attaches each
 * alliance's shrine score from the shrines-captured rankings, and puts positions 1 to 3 in the top
 * table and the rest in the scroll list. Those rows hold placeholder alliance details until
 * UpdateAllianceInfoForRow fills them in. Refresh and paging requests reach
 * AlliancesRankingViewMediator only while no refresh is in progress, and a confirmed
 * create-alliance dialog triggers a refresh.
 */
using System.Collections.Generic;
using Belvevik;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class AlliancesRankingView : RankingView
{
    /// <summary>
    /// Width shared by every row, padding strip and table in the column so they line up; rows are
    /// 845 wide by 50 high.
    /// </summary>
    private const int HEADER_WIDTH = 845;

    [SerializeField]
    private GameObject _allAlliancesHolder;

    private AllAlliancesHeader _allAlliancesHeader;
    private AlliancesRankingViewMediator _alliancesRankingViewMediator;

    /// <summary>
    /// Raised with an alliance id when a row's view-members button is used; it may be left unset,
    /// as ViewAllianceMembersClicked checks for null.
    /// </summary>
    public LeaderboardsScreen.OnViewMembersPressedDelegate onViewMembersPressed;

    private Belvevik.StateManager.API.IUIStateManager _stateManager;

    /// <summary>
    /// The UI state manager is cached before the create-alliance button can be clicked, and the
    /// column of tables is built before scroll listeners are added.
    /// </summary>
    protected override void Awoken()
    {
        base.Awoken();
        _stateManager = ClientSingleton.Instance.UIStateManager;
        CreateAllAlianceWidgets();
        AddScrollListeners();
    }

    /// <summary>
    /// Ignored while a refresh is running; otherwise the base class bookkeeping runs first and the
    /// mediator is then asked for count rows starting at position.
    /// </summary>
    protected override void GetMoreLeaderboardData(int position, int count)
    {
        if (!RefreshInProgress)
        {
            base.GetMoreLeaderboardData(position, count);
            _alliancesRankingViewMediator.GetMoreLeaderboardData(position, count);
        }
    }

    /// <summary>
    /// Creates the mediator only once, so later calls keep the existing one while _mediator is set.
    /// Both fields refer to the same object, so the base class and this view share it.
    /// </summary>
    public override void InitWidgetMediator()
    {
        if (_mediator == null)
        {
            _alliancesRankingViewMediator = new AlliancesRankingViewMediator(this);
            _mediator = _alliancesRankingViewMediator;
        }
    }

    /// <summary>
    /// Clearing the typed reference makes Refresh skip the data request until InitWidgetMediator
    /// runs again.
    /// </summary>
    public override void DestroyWidgetMediator()
    {
        RemoveMediator();
        _alliancesRankingViewMediator = null;
    }

    protected override void Refresh()
    {
        if (!RefreshInProgress)
        {
            base.Refresh();
            // The mediator is null before InitWidgetMediator and after DestroyWidgetMediator, so
            // only the base refresh runs then.
            if (_alliancesRankingViewMediator != null)
            {
                _alliancesRankingViewMediator.RefreshData();
            }
        }
    }
    
    void ViewAllianceMembersClicked(string allianceId)
    {
        if (onViewMembersPressed != null)
        {
            onViewMembersPressed(allianceId);
        }
    }

    /// <summary>
    /// Fills in alliance details for the row whose id matches userId, searching the top three first
    /// and then the scroll list; if neither holds it, nothing happens. The changed element is
    /// pushed to its table so it redraws.
    /// </summary>
    public void UpdateAllianceInfoForRow(string userId, AllianceInfo info, int realmsHeld)
    {
        int index = GetIndexForRow(_topThreeData, userId);
        if (index == -1)
        {
            index = GetIndexForRow(_rankingsData, userId);
            if (index == -1)
            {
                return;
            }
            AllianceRowData rowData = (AllianceRowData)_rankingsData[index];
            UpdateLeaderboardAllianceData(rowData, userId, info, realmsHeld);
            if (_scrollTable != null && _scrollTable.Table != null)
            {
                _scrollTable.Table.UpdateElement(_rankingsData[index], index);
            }
        }
        else
        {
            AllianceRowData rowData = (AllianceRowData)_topThreeData[index];
            UpdateLeaderboardAllianceData(rowData, userId, info, realmsHeld);
            if (_scrollTable != null && _scrollTable.Table != null)
            {
                _topThreeTable.Table.UpdateElement(_topThreeData[index], index);
            }
        }
    }

    /// <summary>
    /// Copies alliance details into a row. The row's userID becomes the first member's id when
    /// there are members, and currentSize counts members plus pending members, so 18 members and 2
    /// pending give 20 against MaxMembers. gotAllianceInfo is true only for non-default info.
    /// </summary>
    void UpdateLeaderboardAllianceData(AllianceRowData data, string userId, AllianceInfo info, int realmsHeld)
    {
        if (info.Members != null && info.Members.Count > 0)
        {
            data.userID = info.Members[0];
        }
        data.gotAllianceInfo = info.IsDefault ? false : true;
        data.sigil = info.Sigil;
        data.playerName = info.Name;
        data.currentSize = info.Members.Count + info.PendingMembers.Count;
        data.maxSize = info.MaxMembers;
        data.shinesHeld = info.Shrines.Count;
        data.viewMembersCallback = ViewAllianceMembersClicked;
        data.realmsHeld = realmsHeld;
        // Held time is shown as a placeholder.
        data.heldTime = "?";
    }

    #region implemented abstract members of RankingView

    public override void OnLeaderboardUpdate(LeaderboardData leaderboard, int ourPosition)
    {
        // Entry keys are the lower-cased enum names, for example "battle_rating" and "shrines_captured".
        string topPlayersKey = LeaderboardType.BATTLE_RATING.ToString().ToLowerInvariant();
        string shrineKey = LeaderboardType.SHRINES_CAPTURED.ToString().ToLowerInvariant();
        LeaderboardEntry topAlliancesLeaderboardEntry = null;
        LeaderboardEntry shrinesLeaderboardEntry = null;
        if (leaderboard.Leaderboard.LeaderboardEntries.ContainsKey(topPlayersKey))
        {
            topAlliancesLeaderboardEntry = leaderboard.Leaderboard.LeaderboardEntries[topPlayersKey];
        }
        if (leaderboard.Leaderboard.LeaderboardEntries.ContainsKey(shrineKey))
        {
            shrinesLeaderboardEntry = leaderboard.Leaderboard.LeaderboardEntries[shrineKey];
        }

        // Battle-rating rankings are preferred; the shrines entry is used only when no
        // battle-rating entry came back.
        LeaderboardEntry thisLeaderboardEntry = topAlliancesLeaderboardEntry != null ? topAlliancesLeaderboardEntry : shrinesLeaderboardEntry;
        // When the page starts above the first loaded position, rows are being added at the top.
        // One row is dropped from the end of the scroll list for each incoming ranking, stopping
        // when the list is empty.
        if (thisLeaderboardEntry != null && thisLeaderboardEntry.Rankings.Count > 0 && thisLeaderboardEntry.Rankings[0].Position < GetFirstLoadedPosition())
        {
            for (int i = 0; i < thisLeaderboardEntry.Rankings.Count; i++)
            {
                if (_rankingsData.Count >= 1)
                {
                    _rankingsData.RemoveAt(_rankingsData.Count - 1);
                }
            }
        }

        // Only battle-rating rankings create rows, so a shrines-only update adds none.
        if (topAlliancesLeaderboardEntry != null)
        {
            foreach (RankingRow row in topAlliancesLeaderboardEntry.Rankings)
            {
                RankingRow battleRow = row;
                
                // Extract shrine score
                long shrineScore = 0;
                // The shrine score is looked up by the battle row's alliance id and rounded;
                // alliances missing from the shrine rankings get 0.
                if (shrinesLeaderboardEntry != null && shrinesLeaderboardEntry.RankingDict.ContainsKey(battleRow.Id))
                {
                    shrineScore = (long)Utilities.Round(shrinesLeaderboardEntry.RankingDict[battleRow.Id].Score);
                }

                // Positions 1 to 3 go to the top-three table with its click handler and later
                // positions go to the scroll list, so position 3 lands in the top table and
                // position 4 in the scroll list.
                FixedSizeList<object> _dataArr = battleRow.Position <= 3 ? _topThreeData : _rankingsData;
                UIEventListener.VoidDelegate clickCallback = battleRow.Position <= 3 ? OnTopThreeRowClick : OnScrollRowClick;
   
                // Find out if there already exists a object for this item, otherwise create
                int index = _dataArr.FindIndex((object obj) => { return battleRow.Position == ((AllianceRowData)obj).position; });
                // Rows are matched by position, not alliance id, so a different alliance now at
                // that position overwrites the old row.
                if (index != -1)
                {
                    // Found an existing object, update it!
                    UpdateAllianceLeaderboardData(
                        _dataArr,
                        index,
                        battleRow,
                        battleRow.Id,
                        battleRow.Position == ourPosition,
                        battleRow.Position == ourPosition,
                        clickCallback,
                        shrineScore);
                }
                else
                {
                    // Create new item
                    AddAllianceLeaderboardData(
                        _dataArr,
                        battleRow,
                        battleRow.Id,
                        battleRow.Position == ourPosition,
                        battleRow.Position == ourPosition,
                        clickCallback,
                        shrineScore);
                }
            }
        }

        // Since the table is sorted, we need to sort because we added to it.
        SortData();
        // Runs after sorting, so the paging state is reset against the final row order.
        ResetLeaderboardState();
        CheckReadyForInput();
    }
    
    /// <summary>
    /// Appends an empty row and fills it through UpdateAllianceLeaderboardData using its new last
    /// index.
    /// </summary>
    void AddAllianceLeaderboardData(FixedSizeList<object> dataArr, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback, long shrinesScore)
    {
        AllianceRowData rowData = new AllianceRowData();
        dataArr.Add(rowData);
        UpdateAllianceLeaderboardData(dataArr, dataArr.Count - 1, row, userId, ourRow, selected, clickCallback, shrinesScore);
    }

    /// <summary>
    /// Writes the ranking fields into the row at index and resets the alliance details (id empty,
    /// name "?", gotAllianceInfo false), so a row shows placeholders until UpdateAllianceInfoForRow
    /// supplies them. When ourRow is true the row is marked as the player's and as selected. Scores
    /// are rounded to whole numbers.
    /// </summary>
    void UpdateAllianceLeaderboardData(FixedSizeList<object> dataArr, int index, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback, long shrinesScore)
    {
        AllianceRowData rowData = (AllianceRowData)dataArr[index];
        rowData.position = row.Position;
        rowData.rank = row.Rank;
        rowData.movement = row.Delta;
        rowData.userID = string.Empty;
        rowData.playerName = "?";
        rowData.level = 0;
        rowData.mapPoint = null;
        rowData.canAttack = false;
        rowData.score = (long)Utilities.Round(row.Score);
        rowData.width = HEADER_WIDTH;
        rowData.height = 50;
        rowData.clickCallback = clickCallback;
        rowData.playersRow = ourRow;
        rowData.selected = ourRow;
        rowData.rowId = row.Id;
        rowData.shinesHeld = shrinesScore;

        rowData.gotAllianceInfo = false;
    }

    #endregion

    #region Creation of Alliance Table
    
    /// <summary>
    /// Builds the column from top to bottom: 25 pixels of padding, the all-alliances header, 12 of
    /// padding, the top-three table 150 high, 15 of padding and the scroll table 175 high. It then
    /// hands them to the column in that order, with animated repositioning turned off.
    /// </summary>
    protected void CreateAllAlianceWidgets()
    {
        _tableColumn = Utilities.InstantiatePrefab("DigitWidgetColumn", _allAlliancesHolder).GetComponent<DigitWidgetContainer>();
        _tableColumn.transform.localPosition = Vector3.zero;
        _tableColumn.name = "ALLColumn";
        _tableColumn.AnimateReposition = false;
        _tableColumn.ClearWidgets();
        AddAlphaPanel(TableGroup);
        List<GameObject> gameobjects = new List<GameObject>();

        AddPadding(gameobjects, HEADER_WIDTH, 25);
        
        _allAlliancesHeader = Utilities.InstantiatePrefab("AllAlliancesHeader").GetComponent<AllAlliancesHeader>();
        // Removing before adding keeps a single subscription if this runs again.
        _allAlliancesHeader.GetAllianceButtonListener().onClick -= OnCreateAllianceClick;
        _allAlliancesHeader.GetAllianceButtonListener().onClick += OnCreateAllianceClick;
        gameobjects.Add(_allAlliancesHeader.gameObject);
        AddPadding(gameobjects, HEADER_WIDTH, 12);

        // Create top three Table
        _topThreeTable = Utilities.InstantiatePrefab("LeaderboardTable", gameObject).GetComponent<LeaderboardTable>();
        _topThreeTable.Init("AllianceRow", HEADER_WIDTH, 150, LeaderboardTable.BackgroundType.TOP_THREE_FRAME);
        gameobjects.Add(_topThreeTable.gameObject);
        AddPadding(gameobjects, HEADER_WIDTH, 15);

        // Create scrolling list Table
        _scrollTable = Utilities.InstantiatePrefab("LeaderboardTable", gameObject).GetComponent<LeaderboardTable>();
        _scrollTable.Init("AllianceRow", HEADER_WIDTH, 175, LeaderboardTable.BackgroundType.NORMAL);
        gameobjects.Add(_scrollTable.gameObject);
        _tableColumn.AddWidgetsInOrder(gameobjects);
    }
    
    #endregion
    
    // V2 FUNCTIONS //
    
    void OnCreateAllianceClick(GameObject go)
    {
        // Opens the alliance dialog in create mode for the current user; the cast gives the
        // dismissal callback its delegate type for the call.
        GameObject dialog = _stateManager.InstantiateUI("AllianceDialog", AllianceDialogMediatedUI.AllianceDialogType.Create, (AllianceDialogMediatedUI.DialogDismissedCallBack)AllianceButtonCallback, SettlementService.GetUserId(), string.Empty);
        _stateManager.ShowUI(dialog);
    }
    
    /// <summary>
    /// Refreshes only when the dialog was confirmed, so a cancelled dialog leaves the data alone.
    /// </summary>
    void AllianceButtonCallback(AllianceDialogMediatedUI.AllianceDialogType dialogType, bool confirmed)
    {
        if(confirmed)
        {
            Refresh();
        }
    }

    #region implemented abstract members of RankingView

    protected override void CheckReadyForInput()
    {
        if (!RefreshInProgress)
        {
        }
    }

    #endregion
}
