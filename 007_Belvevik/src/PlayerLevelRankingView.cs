/*
 * Builds and drives the player leaderboard screen. It has a left column with a realm/global scope
 * input and the player's own ranking, and a right column with a tab selector, a top-three table
 * and a scrolling table. Clicks, realm submits and timer expiry all go through Refresh, which
 * locks input, shows a spinner and asks the mediator for new data. Results arrive through the
 * public On... methods. Two loading flags, one for the table and one for the user ranking, block
 * the click, submit and refresh paths. CheckReadyForInput unlocks input only once both flags are
 * clear.
 */
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model.Info;
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Controller;

/// <summary>
/// Ranking view that show player rankings with realm and global and battle, military...etc tabs.
/// Deals with the whole screen/mode specifically for player widgets.
/// 
/// It is a view, it displays the information sent by the mediator without making any decisions.
/// </summary>
public class PlayerLevelRankingView : RankingView
{
	/// <summary>
	/// Spinner for the left column. It is shown while the user ranking is being fetched and hidden
	/// when the ranking arrives or the state is reset.
	/// </summary>
	[SerializeField]
	private UISprite _leftSideNetworkSpinner;
	
	// containers
	protected DigitWidgetContainer _leftColumn;
	
	// widgets
	protected RealmGlobalWidget _relamGlobalWidget;
	protected UserRankingWidget _userRankingWidget;
	protected LeaderboardSelectWidget _selectWidget;
	
	// lb data
	protected bool _refreshUserRankingsInProgress;
	
	/// <summary>
	/// Last realm id accepted from the realm input. It starts at 0 and is written back into the
	/// input when a later entry is rejected.
	/// </summary>
	public int OldRealmId
	{
		get;protected set;
	}

	// -------
	// PUBLIC
	// -------
	public override bool RefreshInProgress {get{return _refreshTableInProgress || _refreshUserRankingsInProgress;}}
	
	/// <summary>
	/// Paged fetch for the scrolling table. It is ignored while any refresh runs; otherwise it
	/// locks the tab selector and realm input before passing position and count to the mediator.
	/// </summary>
	protected override void GetMoreLeaderboardData(int position, int count)
	{
		if(!RefreshInProgress)
		{
			base.GetMoreLeaderboardData(position, count);
			
			// Turn off input
			_selectWidget.IgnoreInput = true;
			_relamGlobalWidget.GetRealmInput().enabled = false;

			(_mediator as PlayerLevelRankingViewMediator).RequestLeaderboardBySelectedTab(position, count);
		}
	}
	
	// -----------------
	// PROTECTED
	// -----------------
	protected override void Awoken()
	{
		// Base setup runs first. The table spinner is then hidden because nothing is loading yet.
		base.Awoken();
		
		_tableColumnNetworkSpinner.gameObject.SetActive(false);
		
		// add left side widget column
		_leftColumn = Utilities.InstantiatePrefab("DigitWidgetColumn", this.gameObject).GetComponent<DigitWidgetContainer>();
		// The left column sits at the view origin and the table column 280 units to its right,
		// which matches the 280-wide padding rows used in the left column. Repositioning is not
		// animated.
		_leftColumn.transform.localPosition = Vector3.zero;
		_leftColumn.name = "LeftColumn";
		_leftColumn.AnimateReposition = false;
		
		// add right side data table 
		_tableColumn = Utilities.InstantiatePrefab("DigitWidgetColumn", this.gameObject).GetComponent<DigitWidgetContainer>();
		_tableColumn.transform.localPosition = new Vector3(280, 0, 0);
		_tableColumn.name = "RightColumn";
		_tableColumn.AnimateReposition = false;
		
		AddAlphaPanel(TableGroup);
		CreateLeftWidgets();
		// The select widget only exists after CreateTableWidgets, so the listeners below must be
		// attached after this call. Each handler is removed before it is added, so it stays
		// attached once even if this code runs again on the same widget.
		CreateTableWidgets();
		
		// add listeners

		// realm and global
		_selectWidget.GetRealmEventListener().onClick -= OnRealmScopeClick;
		_selectWidget.GetRealmEventListener().onClick += OnRealmScopeClick;

		_selectWidget.GetGlobalEventListener().onClick -= OnGlobalScopeClick;
		_selectWidget.GetGlobalEventListener().onClick += OnGlobalScopeClick;

		// all / battle rating
		_selectWidget.GetBattleEventListener().onClick -= OnBattleTabClick;
		_selectWidget.GetBattleEventListener().onClick += OnBattleTabClick;
		// military
		_selectWidget.GetMilitaryEventListener().onClick -= OnMilitaryTabClick;
		_selectWidget.GetMilitaryEventListener().onClick += OnMilitaryTabClick;
		// economy
		_selectWidget.GetEconomyEventListener().onClick -= OnEconomyTabClick;
		_selectWidget.GetEconomyEventListener().onClick += OnEconomyTabClick;
		// kills
		_selectWidget.GetKillsEventListener().onClick -= OnKillsTabClick;
		_selectWidget.GetKillsEventListener().onClick += OnKillsTabClick;

		AddScrollListeners();

		// Set initial state
		ViewMode = LeaderboardsScreen.CurrentViewMode.PLAYER;
		// A starting realm id of 0 is what a rejected first realm entry restores into the input.
		OldRealmId = 0;
	}
	
	/// <summary>
	/// Creates the mediator once; later calls keep the existing one. The widgets start in realm
	/// scope on the battle rating tab, with the realm input set from the mediator's own realm id.
	/// </summary>
	public override void InitWidgetMediator()
	{
		if(_mediator == null)
		{
			_mediator = new PlayerLevelRankingViewMediator(this);
			_selectWidget.Init(LeaderboardType.BATTLE_RATING, RealmGlobalWidget.Mode.REALM);
			_relamGlobalWidget.Init(RealmGlobalWidget.Mode.REALM, (_mediator as PlayerLevelRankingViewMediator).GetOurRealmId());
		}
	}
	
	public override void DestroyWidgetMediator()
	{
		RemoveMediator();
	}
	
	/// <summary>
	/// Starts a full reload unless one is already running. It marks the user ranking as loading,
	/// locks input, shows the left spinner and fades the left column out, then asks the mediator
	/// for data. Input comes back through CheckReadyForInput once both loading flags are cleared,
	/// for example by OnNewUserRanking or ResetLeaderboardState.
	/// </summary>
	protected override void Refresh()
	{
		if(!RefreshInProgress)
		{
			base.Refresh();
			
			_refreshUserRankingsInProgress = true;
			
			// Turn off input
			_selectWidget.IgnoreInput = true;
			_relamGlobalWidget.GetRealmInput().enabled = false;
			
			_leftSideNetworkSpinner.gameObject.SetActive(true);
			
			FadePanelOut(_leftColumn.gameObject);					
			(_mediator as PlayerLevelRankingViewMediator).RefreshData();
		}
	}

	/// <summary>
	/// Maps the selector's tab to a leaderboard type. When economy, military and kills are all
	/// unselected, it falls back to battle rating.
	/// </summary>
	public LeaderboardType GetSelectedLeaderboardType()
	{
		LeaderboardType ret = LeaderboardType.BATTLE_RATING;
		if(_selectWidget.IsEconomyTabSelected)
		{
			ret = LeaderboardType.ECONOMY;
		}
		else if (_selectWidget.IsMilitaryTabSelected)
		{
			ret = LeaderboardType.MILITARY;
		}
		else if(_selectWidget.IsKillsTabSelected)
		{
			ret= LeaderboardType.KILLS;
		}
		
		return ret;
	}
	
	// -----------------
	// PRIVATE
	// -----------------
	void OnRealmScopeClick(GameObject go)
	{
		// The scope handlers keep the current tab and switch only the scope, while the tab
		// handlers below keep the current scope. Each one ignores clicks during a refresh and
		// otherwise reloads.
		if(RefreshInProgress)
			return;
		
		// Going back to realm scope resets the realm input to the mediator's own realm id.
		_relamGlobalWidget.Init(RealmGlobalWidget.Mode.REALM, (_mediator as PlayerLevelRankingViewMediator).GetOurRealmId());
		_selectWidget.Init(GetSelectedLeaderboardType(), RealmGlobalWidget.Mode.REALM);
		Refresh();
	}

	void OnGlobalScopeClick(GameObject go)
	{
		if(RefreshInProgress)
			return;
		
		// Global scope has no realm id, so the realm widget is set up without one.
		_relamGlobalWidget.Init(RealmGlobalWidget.Mode.GLOBAL);
		_selectWidget.Init(GetSelectedLeaderboardType(), RealmGlobalWidget.Mode.GLOBAL);
		Refresh();
	}
	
	void OnBattleTabClick(GameObject go)
	{
		if(RefreshInProgress)
			return;
		
		// ScopeMode is read from the realm widget, so switching tabs never changes realm or global
		// scope.
		_selectWidget.Init(LeaderboardType.BATTLE_RATING, _relamGlobalWidget.ScopeMode);
		Refresh();
	}
	
	void OnMilitaryTabClick(GameObject go)
	{
		if(RefreshInProgress)
			return;
		
		_selectWidget.Init(LeaderboardType.MILITARY, _relamGlobalWidget.ScopeMode);
		Refresh();
	}
	
	void OnEconomyTabClick(GameObject go)
	{
		if(RefreshInProgress)
			return;
		
		_selectWidget.Init(LeaderboardType.ECONOMY, _relamGlobalWidget.ScopeMode);
		Refresh();
	}
	
	void OnKillsTabClick(GameObject go)
	{
		if(RefreshInProgress)
			return;
		
		_selectWidget.Init(LeaderboardType.KILLS, _relamGlobalWidget.ScopeMode);
		Refresh();
	}
	
	/// <summary>
	/// Handles a realm id typed into the realm input. Text that does not parse as an int is ignored
	/// and left as typed.
	/// </summary>
	private void OnRealmInputSubmit(string text)
	{
		if(RefreshInProgress)
			return;
		
		// confirm if realm id exists or not
		int realmId = 0;
		
		// no id entered - treat as empty
		if(!int.TryParse(text, out realmId))
		{
			return;
		}

		PlayerLevelRankingViewMediator ourMediator = _mediator as PlayerLevelRankingViewMediator;
		// An unknown realm, or one closing soon, is rejected with an alert that shows the valid id
		// range. A range of 0 to 0 switches the alert to the single-realm message instead.
		if(!ourMediator.IsValidRelamId(realmId) || ourMediator.IsRealmClosingSoon(realmId))
		{
			int min;
			int max;
			ourMediator.GetRealmIdRanges(out min, out max);
			
			string title = string.Format(L10NUtils.Localize("leaderboards_screen_realmnot_exist_title"), realmId);
			string label = string.Format(L10NUtils.Localize("leaderboards_screen_realmnot_exist_label"), min, max);
			
			if(min == 0 && max == 0)
			{
				label = L10NUtils.Localize("leaderboards_screen_onlyonerealm_exist_label");
			}
			
			// After the alert, the input text is restored to the last accepted id, for example 0
			// before any realm was accepted, so the field does not keep a rejected id.
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, title, label);
			
			// reset back
			_relamGlobalWidget.GetRealmInput().text = L10NUtils.LocalizeNumber(OldRealmId);
			return;
		}		
		
		// refresh data
		_relamGlobalWidget.GetRealmInput().defaultText = text;
		// The accepted id becomes the input's default text and OldRealmId before the reload, so
		// later rejections restore to it.
		OldRealmId = realmId;
		Refresh();
	}
	
	/// <summary>
	/// Realm id for requests: -1 in global scope, otherwise the realm input text parsed as an int.
	/// </summary>
	public int GetRealmInputId()
	{
		if(_selectWidget.IsGlobalSelected)
		{
			return -1;
		}
		
		return int.Parse(_relamGlobalWidget.GetRealmInput().text);
	}
	
	public LeaderboardSelectWidget GetSelectWidget()
	{
		return _selectWidget;
	}
	
	/// <summary>
	/// On a view-mode change, resets to realm scope and battle rating. It sets the left column's
	/// panel alpha to 0 before the base handler runs, so the column can fade back in from hidden.
	/// </summary>
	public override void OnViewModeChangeHandler (LeaderboardsScreen.CurrentViewMode viewMode)
	{
		// reset widgets back
		_relamGlobalWidget.Init(RealmGlobalWidget.Mode.REALM, (_mediator as PlayerLevelRankingViewMediator).GetOurRealmId());
		_selectWidget.Init(LeaderboardType.BATTLE_RATING, RealmGlobalWidget.Mode.REALM);
		
		// set left widgets alpha 0 for alliance mode - anim will then handle fading back in the widgetss
		UIPanel panel = _leftColumn.gameObject.GetComponent<UIPanel>();
		if(panel != null)
		{
			panel.alpha = 0.0f;
		}
		
		base.OnViewModeChangeHandler(viewMode);
	}
	
	// ---------------------
	// leaderboard state
	// ---------------------
	LeaderboardEntry GetLeaderboard(LeaderboardData leaderboards)
	{
		// Picks the selected tab's entry by its lower-case enum name; for example, BATTLE_RATING
		// looks up "battle_rating". The result stays null when no tab is selected.
		LeaderboardEntry leaderboard = null;
		if(_selectWidget.IsBattleTabSelected)
		{
			leaderboard = leaderboards.Leaderboard.LeaderboardEntries[LeaderboardType.BATTLE_RATING.ToString().ToLowerInvariant()];
		}
		else if(_selectWidget.IsEconomyTabSelected)
		{
			leaderboard = leaderboards.Leaderboard.LeaderboardEntries[LeaderboardType.ECONOMY.ToString().ToLowerInvariant()];
		}
		else if (_selectWidget.IsMilitaryTabSelected)
		{
			leaderboard = leaderboards.Leaderboard.LeaderboardEntries[LeaderboardType.MILITARY.ToString().ToLowerInvariant()];
		}
		else if (_selectWidget.IsKillsTabSelected)
		{
			leaderboard = leaderboards.Leaderboard.LeaderboardEntries[LeaderboardType.KILLS.ToString().ToLowerInvariant()];
		}
		
		return leaderboard;
	}
	
	/// <summary>
	/// Appends a blank row and fills it through UpdateLeaderboardData at the new last index, so new
	/// and existing rows share one fill path.
	/// </summary>
	private void AddLeaderboardData(FixedSizeList<object> dataArr, 
									RankingRow row,
									string userId, 
									bool ourRow,
									bool selected,
									UIEventListener.VoidDelegate clickCallback)
	{
		LeaderboardRowData data = new LeaderboardRowData();
		dataArr.Add(data);
		
		UpdateLeaderboardData(dataArr,
		                      dataArr.Count - 1,
		                      row,
		                      userId,
		                      ourRow,
		                      selected,
		                      clickCallback);
	}

	/// <summary>
	/// Overwrites the row at index from the server row. User-specific fields are reset to
	/// placeholders (name "?", level 0, no map point, not attackable), and the score is rounded to
	/// a long.
	/// </summary>
	private void UpdateLeaderboardData(FixedSizeList<object> dataArr,
										int index,
										RankingRow row,
										string userId,
										bool ourRow,
										bool selected,
										UIEventListener.VoidDelegate clickCallback)
	{
		LeaderboardRowData data = dataArr[index] as LeaderboardRowData;
		
		// data
		data.position = row.Position;
		data.rank = row.Rank;
		data.movement = row.Delta;
		
		data.userID = string.Empty;
		data.playerName = "?";
		data.level = 0;
		data.mapPoint = null;
		data.canAttack = false;
		
		data.score = (long)Utilities.Round(row.Score);
		
		// Row width 565 matches the width both tables are given in CreateTableWidgets.
		data.width = 565;
		data.height = 50;
		data.clickCallback = clickCallback;
		data.playersRow = ourRow;
		data.selected = ourRow;
		
		data.rowId = row.Id;
	}
		
	// ---------------------
	// PUBLIC 
	// ---------------------
	public override void OnLeaderboardUpdate(LeaderboardData leaderboard, int ourPosition)
	{
		// Merges a page of rows for the selected tab into the cached top-three and scrolling
		// lists.
		LeaderboardEntry leaderboardRows = GetLeaderboard(leaderboard);

		// Clear out the extra data to reduce memory overhead
		if(_rankingsData.Count+leaderboardRows.Rankings.Count >= MAX_ROW_COUNT)
		{
			// When held rows plus arriving rows reach MAX_ROW_COUNT, the excess is dropped first.
			// For example, an excess of 10 removes 10 held rows, and an exact hit removes none.
			// The count includes arriving top-three rows, even though those go to a different
			// list.
			int numToRemoveFromTop = (_rankingsData.Count + leaderboardRows.Rankings.Count) - MAX_ROW_COUNT;

			// If the new page starts before the first held row, rows are dropped from the end;
			// otherwise they are dropped from the front. The Count check stops the loop once the
			// list is empty.
			bool removeFromTop = leaderboardRows.Rankings[0].Position < GetPositionAtIndex(_rankingsData, 0);
			for(int a = 0; a < numToRemoveFromTop && _rankingsData.Count > 0; ++a)
			{
				_rankingsData.RemoveAt(removeFromTop ? _rankingsData.Count - 1 : 0);
			}
		}

		// Update timer for refresh
		_selectWidget.SetTimeRemaining(leaderboardRows.TimeRemaining*1000L, leaderboardRows.Cooldown);

		foreach(RankingRow row in leaderboardRows.Rankings)
		{
			// Update if it already exists otherwise add it in

			FixedSizeList<object> data = row.Position <= 3 ? _topThreeData : _rankingsData;
			// Positions 1 to 3 go to the top-three list with its own click handler; every other
			// position goes to the scrolling list.
			UIEventListener.VoidDelegate clickCallback = row.Position <= 3 ? OnTopThreeRowClick : OnScrollRowClick;
			// Rows are matched by position, so a page that repeats positions already held updates
			// those rows in place instead of adding duplicates.
			int index = data.FindIndex(obj => {return row.Position == (obj as LeaderboardRowData).position;});

			if(index != -1)
			{
				// Positions are 1-based and _selectedIndex is 0-based, so position 5 matches index
				// 4.
				UpdateLeaderboardData(data, index, row, row.Id, row.Position == ourPosition, row.Position-1 == _selectedIndex, clickCallback);
			}
			else
			{
				AddLeaderboardData(data, row, row.Id, row.Position == ourPosition, false, clickCallback);
			}
		}

		SortData();
	}
	
	public void ResetView()
	{
		ResetLeaderboardState();
		CheckReadyForInput();
	}
	
	/// <summary>
	/// Fills the left-column ranking widget. A BattleRating count other than exactly one skips the
	/// widget update, but both paths end the same way: the column fades back in, the spinner hides,
	/// the user-ranking flag clears and input is re-checked.
	/// </summary>
	public void OnNewUserRanking(UserRanking userRanking, string playerName, int playerLevel)
	{
		if(userRanking.BattleRating.Count != 1)
		{
			FadePanelIn(_leftColumn.gameObject);
			_leftSideNetworkSpinner.gameObject.SetActive(false);
			_refreshUserRankingsInProgress = false;
			CheckReadyForInput();
			return;
		}

		// Battle rating shows both position and rounded score; military, economy and kills show
		// only positions.
		_userRankingWidget.SetRankingData(	playerName, 
											playerLevel, 
											userRanking.BattleRating[0].Position,
											(long)Utilities.Round(userRanking.BattleRating[0].Score),
											userRanking.Military[0].Position,
											userRanking.Economy[0].Position,
											userRanking.Kills[0].Position);

		FadePanelIn(_leftColumn.gameObject);
		
		_leftSideNetworkSpinner.gameObject.SetActive(false);
		_refreshUserRankingsInProgress = false;
		CheckReadyForInput();
	}
	
	public void OnNewAllianceInfoReceived(string userId, AllianceInfo info)
	{
		_userRankingWidget.SetAllianceName(info.Name);
	}
	
	/// <summary>
	/// Clears both loading flags and hides both spinners, then re-enables input because nothing is
	/// loading anymore.
	/// </summary>
	public override void ResetLeaderboardState()
	{
		base.ResetLeaderboardState();
		
		_refreshUserRankingsInProgress = false;
		_tableColumnNetworkSpinner.gameObject.SetActive(false);
		_leftSideNetworkSpinner.gameObject.SetActive(false);
		
		_refreshTableInProgress = false;
		CheckReadyForInput();
	}
	
	// ---------------------
	// PRIVATE 
	// ---------------------
	private void CreateLeftWidgets()
	{
		// Left column content, top to bottom: 280x15 padding, the realm/global widget, a 280x20
		// spacer, then the user ranking widget. AddWidgetsInOrder keeps this list order.
		_leftColumn.ClearWidgets();
		List<GameObject> widgets = new List<GameObject>();
		
		AddPadding(widgets, 280, 15);
		
		// add Realm / Global filter
		_relamGlobalWidget = Utilities.InstantiatePrefab("LeaderboardRealmGlobalWidget").GetComponent<RealmGlobalWidget>();
		// Submitting the realm input routes through OnRealmInputSubmit. Removing the handler first
		// keeps a single subscription.
		_relamGlobalWidget.GetRealmInput().onSubmit -= OnRealmInputSubmit;
		_relamGlobalWidget.GetRealmInput().onSubmit += OnRealmInputSubmit;
		
		widgets.Add(_relamGlobalWidget.gameObject);
		
		// add spacer
		AddPadding(widgets, 280, 20);
		
		// add own ranking widget
		_userRankingWidget = Utilities.InstantiatePrefab("UserRankingWidget").GetComponent<UserRankingWidget>();
		widgets.Add(_userRankingWidget.gameObject);
		
		_leftColumn.AddWidgetsInOrder(widgets);		
	}
	
	/// <summary>
	/// Right column content, top to bottom: padding, the tab selector, padding, the top-three
	/// table, padding and the scrolling table.
	/// </summary>
	protected void CreateTableWidgets()
	{
		// clear out the previous content
		_tableColumn.ClearWidgets();
		
		List<GameObject> widgets = new List<GameObject>();
		
		// Add padding
		AddPadding(widgets, 280, 10);

		// add leaderboard selector (scope and tabs)
		_selectWidget = Utilities.InstantiatePrefab("LeaderboardSelectWidget").GetComponent<LeaderboardSelectWidget>();
		// When the selector's countdown runs out, it triggers OnNoTimeRemainingRefresh.
		_selectWidget.onNoTimeRemaining -= OnNoTimeRemainingRefresh;
		_selectWidget.onNoTimeRemaining += OnNoTimeRemainingRefresh;
		
		widgets.Add(_selectWidget.gameObject);
		
		// add more padding
		AddPadding(widgets, 565, 15);
		
		// add top three table
		_topThreeTable = Utilities.InstantiatePrefab("LeaderboardTable", this.gameObject).GetComponent<LeaderboardTable>();
		// Both tables use the same row prefab and size and differ only in their background frame.
		_topThreeTable.Init("LeaderboardRow", 565, 160, LeaderboardTable.BackgroundType.TOP_THREE_FRAME);
		
		widgets.Add(_topThreeTable.gameObject);
		
		// Add more padding
		AddPadding(widgets, 565, 20);
		
		// add scroll table
		_scrollTable = Utilities.InstantiatePrefab("LeaderboardTable", this.gameObject).GetComponent<LeaderboardTable>();
		_scrollTable.Init("LeaderboardRow", 565, 160, LeaderboardTable.BackgroundType.NORMAL);
		
		widgets.Add(_scrollTable.gameObject);
		
		// Add the widgets to the table
		_tableColumn.AddWidgetsInOrder(widgets);		
	}
	
	/// <summary>
	/// Timer-driven reload. It is skipped while no top-three rows are held, and Refresh itself
	/// ignores it if a reload is already running.
	/// </summary>
	void OnNoTimeRemainingRefresh(GameObject go)
	{	
		// Nothing to update
		if(_topThreeData.Count == 0)
			return;
		
		Refresh();
	}
	
	/// <summary>
	/// Unlocks the selector and realm input only when neither loading flag is set. Each widget is
	/// null-checked, so a call made before it exists leaves it alone.
	/// </summary>
	protected override void CheckReadyForInput ()
	{
		if(!RefreshInProgress)
		{
			if(_selectWidget != null)
			{
				_selectWidget.IgnoreInput = false;
			}
			
			if(_relamGlobalWidget != null)
			{
				_relamGlobalWidget.GetRealmInput().enabled = true; 
			}
		}
	}
	
	/// <summary>
	/// After the base error reset, input is re-enabled if no loading flag remains.
	/// </summary>
	public override void ResetViewOnError ()
	{
		base.ResetViewOnError();
		CheckReadyForInput();
	}
}
