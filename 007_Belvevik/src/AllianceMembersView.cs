/*
 * Shows the members of one alliance as a leaderboard-style table, under a header whose mode and
 * button depend on how the viewer relates to that alliance. Awoken builds the layout and
 * subscribes to UI-hidden events, and InitWidgetMediator creates the single
 * AllianceMembersViewMediator that Refresh and paging go through. Public entry points take in its
 * data: LatestAllianceInfoUpdate sets the header and member list, OnBattleRankingsReceived appends
 * rows, and UpdateAllianceInfoForRow fills each row's roles. Leave, join and kick open an
 * AllianceDialog whose confirmation refreshes the view. Accept and reject call the mediator
 * directly and refresh in OnAllianceResponse.
 */
using Belvevik.Kotr.Model.Info;
using Belvevik.Shared.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using Utilities = Belvevik.Shared.Utility.Utilities;
using L10NUtils = Belvevik.Shared.Utility.Locale.L10NUtils;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.Client.Events;

public class AllianceMembersView : RankingView
{
	/// <summary>
	/// Parent object that CreateMembersWidgets instantiates the widget column under.
	/// </summary>
	[UnityEngine.SerializeField] private GameObject _membersHolder;

	private AllianceMembersHeader _membersHeader;
	private AllianceMembersViewMediator _allianceMembersViewMediator;
	/// <summary>
	/// Member ids followed by pending ids, rebuilt from each AllianceInfo and cleared whenever the
	/// cached info is dropped.
	/// </summary>
	private List<string> _allianceMembers = new List<string>();
	/// <summary>
	/// Id of the alliance being shown; compared with the viewer's own alliance id to decide whether
	/// the viewer's role in it is computed.
	/// </summary>
	private string _allianceToViewId;
	private Belvevik.StateManager.API.IUIStateManager _stateManager;
	private AllianceInfo _allianceInfo;
	/// <summary>
	/// Set only by accept and reject, so OnAllianceResponse refreshes after those requests and
	/// ignores any other responses.
	/// </summary>
	private bool _acceptOrRejectInProgress;

	#region Properties
	public List<string> AllianceMembers
	{
		get { return _allianceMembers; }
		protected set { _allianceMembers = value; }
	}

	public string AllianceToViewId
	{
		get { return _allianceToViewId; }
		set { _allianceToViewId = value; }
	}

	public AllianceInfo AllianceInfo
	{
		get { return _allianceInfo; }
	}
	#endregion

	protected override void Awoken()
	{
		base.Awoken();

		_stateManager = ClientSingleton.Instance.UIStateManager;

		DontScrollUpPastPosition = 1;
		CreateMembersWidgets();

		// Removing before adding leaves exactly one subscription to this static event; OnDestroy
		// removes it so the event stops calling a destroyed view.
		UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
		UIStateManagerEvents.OnUIHiddenDelegate += OnUIHidden;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UIStateManagerEvents.OnUIHiddenDelegate -= OnUIHidden;
	}

	/// <summary>
	/// Only hiding the whole LeaderboardsScreen drops the cached members and info, so the next
	/// opening starts without the previous alliance's data; other resIds are ignored.
	/// </summary>
	private void OnUIHidden(string resId, string resIdOnTop)
	{
		if (!string.IsNullOrEmpty(resId) && resId.Equals("LeaderboardsScreen"))
		{
			AllianceMembers.Clear();
			_allianceInfo = null;
		}
	}

	/// <summary>
	/// The mediator is asked for more rows only when no refresh is running.
	/// </summary>
	override protected void GetMoreLeaderboardData(int position, int count)
	{
		base.GetMoreLeaderboardData(position, count);

		if (!RefreshInProgress)
		{
			_allianceMembersViewMediator.GetMoreLeaderboardData(position, count);
		}
	}

	/// <summary>
	/// Created once; the base _mediator and the typed field hold the same object, which is why
	/// later casts of _mediator to AllianceMembersViewMediator succeed.
	/// </summary>
	override public void InitWidgetMediator()
	{
		if (_mediator == null)
		{
			_allianceMembersViewMediator = new AllianceMembersViewMediator(this);
			_mediator = _allianceMembersViewMediator;
		}
	}

	public override void OnViewModeChangeHandler(LeaderboardsScreen.CurrentViewMode viewMode)
	{
		base.OnViewModeChangeHandler(viewMode);
		if (viewMode != LeaderboardsScreen.CurrentViewMode.ALLIANCEMEMBERS)
		{
			AllianceMembers.Clear();
			_allianceInfo = null;
		}
	}

	/// <summary>
	/// The typed reference is cleared as well, so a later Refresh skips RefreshData instead of
	/// using a removed mediator.
	/// </summary>
	override public void DestroyWidgetMediator()
	{
		RemoveMediator();
		_allianceMembersViewMediator = null;
	}

	protected override void Refresh()
	{
		if (!RefreshInProgress)
		{
			base.Refresh();

			if (_allianceMembersViewMediator != null)
			{
				_allianceMembersViewMediator.RefreshData();
			}
		}
	}

	/// <summary>
	/// Picks the header mode. Being listed in Members or PendingMembers gives MEMBER; with no
	/// alliance, a full alliance gives NOT_A_MEMBER_FULL; having another alliance gives
	/// ALREADY_IN_ANOTHER; otherwise NOT_A_MEMBER. A viewer pending in a full alliance still gets
	/// MEMBER. Null info returns early and keeps the previous header.
	/// </summary>
	public void LatestAllianceInfoUpdate(string allianceId, AllianceInfo info)
	{
		if (info == null)
		{
			return;
		}

		_allianceInfo = info;

		AllianceMembersHeader.Mode mode = AllianceMembersHeader.Mode.MEMBER;
		string userId = SettlementService.GetUserId();
		if (info.Members.Contains(userId) || info.PendingMembers.Contains(userId))
		{
			mode = AllianceMembersHeader.Mode.MEMBER;
		}
		else if (!SettlementService.HasAlliance() && info.IsFull)
		{
			mode = AllianceMembersHeader.Mode.NOT_A_MEMBER_FULL;
		}
		else if (SettlementService.HasAlliance())
		{
			mode = AllianceMembersHeader.Mode.ALREADY_IN_ANOTHER;
		}
		else
		{
			mode = AllianceMembersHeader.Mode.NOT_A_MEMBER;
		}

		// The size passed counts pending members too: 8 members and 2 pending with MaxMembers 10
		// gives 10 of 10, with 2 pending.
		_membersHeader.Init(mode, info.Name,
			info.Members.Count + info.PendingMembers.Count, info.MaxMembers,
			info.PendingMembers.Count);

		// A new list is built, so a later Clear leaves info.Members untouched; pending ids follow
		// the members.
		_allianceMembers = new List<string>(info.Members);
		_allianceMembers.AddRange(info.PendingMembers);
	}

	/// <summary>
	/// Looks the row up by user id; null info or an id not in _rankingsData (-1) changes nothing.
	/// Otherwise only that row's element in the table is redrawn.
	/// </summary>
	public void UpdateAllianceInfoForRow(string userId, AllianceInfo info)
	{
		if (info == null)
		{
			return;
		}

		int rowIndex = GetIndexForRow(_rankingsData, userId);
		if (rowIndex == -1)
		{
			return;
		}

		AllianceMembersRowData data = (AllianceMembersRowData)_rankingsData[rowIndex];
		UpdateLeaderboardMemberData(data, userId, info);
		_scrollTable.Table.UpdateElement(_rankingsData[rowIndex], rowIndex);
	}

	/// <summary>
	/// The creator is checked first, so a creator also listed in Members shows as LEADER; pending
	/// is checked before members, and an id in none of them gives UNKNOWN.
	/// </summary>
	private AllianceMembersRowData.AllianceRole GetAllianceRole(string userId, AllianceInfo info)
	{
		AllianceMembersRowData.AllianceRole allianceRole = AllianceMembersRowData.AllianceRole.UNKNOWN;
		if (userId.Equals(info.Creator))
		{
			allianceRole = AllianceMembersRowData.AllianceRole.LEADER;
		}
		else if (info.PendingMembers.Contains(userId))
		{
			allianceRole = AllianceMembersRowData.AllianceRole.PENDING;
		}
		else if (info.Members.Contains(userId))
		{
			allianceRole = AllianceMembersRowData.AllianceRole.MEMBER;
		}
		
		return allianceRole;
	}

	/// <summary>
	/// The viewer's role is computed only when the viewed alliance is the viewer's own; there an
	/// UNKNOWN result becomes NOT_A_MEMBER, so viewerAllianceRole never stays UNKNOWN after this
	/// call.
	/// </summary>
	private void UpdateLeaderboardMemberData(AllianceMembersRowData data, string userId, AllianceInfo info)
	{
		data.rowAllianceRole = GetAllianceRole(userId, info);

		if (SettlementService.HasAlliance() && SettlementService.GetOurAllianceId().Equals(AllianceToViewId))
		{
			data.viewerAllianceRole = GetAllianceRole(SettlementService.GetUserId(), info);
			if (data.viewerAllianceRole == AllianceMembersRowData.AllianceRole.UNKNOWN)
			{
				data.viewerAllianceRole = AllianceMembersRowData.AllianceRole.NOT_A_MEMBER;
			}
		}
		else
		{
			data.viewerAllianceRole = AllianceMembersRowData.AllianceRole.NOT_A_MEMBER;
		}
	}

	// we don't get player position movements, don't do anything
	public override void OnLeaderboardUpdate(LeaderboardData leaderboard, int ourPosition)
	{
	}

	/// <summary>
	/// Appends one row per ranking; only the first row whose Position equals ourPosition is marked
	/// as ours, so a second row with the same position is not. Base state is reset after all rows
	/// are added.
	/// </summary>
	public void OnBattleRankingsReceived(List<RankingRow> battleRankingRows, int ourPosition)
	{
		bool ourRow = false;
		foreach (RankingRow rankingRow in battleRankingRows)
		{
			AddAllianceLeaderboardMemberData(_rankingsData, rankingRow, rankingRow.Id, !ourRow && rankingRow.Position == ourPosition, !ourRow && rankingRow.Position == ourPosition, OnScrollRowClick);
			if (!ourRow && rankingRow.Position == ourPosition)
			{
				ourRow = true;
			}
		}

		ResetLeaderboardState();

		CheckReadyForInput();
	}

	/// <summary>
	/// The empty row is added first so Count - 1 is its index for the fill step.
	/// </summary>
	private void AddAllianceLeaderboardMemberData(FixedSizeList<object> dataArr, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback)
	{
		AllianceMembersRowData playerData = new AllianceMembersRowData();
		dataArr.Add(playerData);
		UpdateLeaderboardAllianceMemberData(dataArr, dataArr.Count - 1, row, userId, ourRow, selected, clickCallback);
	}

	/// <summary>
	/// Position is index + 1, so the third row added shows position 3 whatever row.Position holds.
	/// Score is rounded to a long. Both roles start UNKNOWN until UpdateAllianceInfoForRow fills
	/// them, and every row gets the kick, accept and reject handlers.
	/// </summary>
	private void UpdateLeaderboardAllianceMemberData(FixedSizeList<object> dataArr, int index, RankingRow row, string userId, bool ourRow, bool selected, UIEventListener.VoidDelegate clickCallback)
	{
		AllianceMembersRowData playerData = (AllianceMembersRowData)dataArr[index];
		playerData.position = index + 1;
		playerData.rank = row.Rank;
		playerData.movement = row.Delta;
		playerData.userID = string.Empty;
		playerData.playerName = "?";
		playerData.level = 0;
		playerData.mapPoint = null;
		playerData.canAttack = false;
		playerData.score = (long)Utilities.Round(row.Score);
		playerData.width = 850;
		playerData.height = 50;
		playerData.clickCallback = clickCallback;
		playerData.playersRow = ourRow;
		playerData.selected = ourRow;
		playerData.rowId = row.Id;
		playerData.rowAllianceRole = AllianceMembersRowData.AllianceRole.UNKNOWN;
		playerData.viewerAllianceRole = AllianceMembersRowData.AllianceRole.UNKNOWN;
		playerData.onKickMemberCallback = OnKickMemberClick;
		playerData.onAcceptMemberCallback = OnAcceptMemberClick;
		playerData.onRejectMemberCallback = OnRejectMemberClick;
	}

	/// <summary>
	/// Builds one vertical column in list order: 25-high padding, the header, 17-high padding, then
	/// the 845 by 340 scroll table. Header handlers are removed before being added, so each button
	/// keeps a single handler.
	/// </summary>
	private void CreateMembersWidgets()
	{
		_tableColumn = Utilities.InstantiatePrefab("DigitWidgetColumn", _membersHolder, true).GetComponent<DigitWidgetContainer>();
		_tableColumn.transform.localPosition = Vector3.zero;
		_tableColumn.name = "ALLColumn";
		_tableColumn.AnimateReposition = false;
		_tableColumn.ClearWidgets(true);

		AddAlphaPanel(TableGroup);

		List<GameObject> widgets = new List<GameObject>();
		AddPadding(widgets, 845, 25);

		_membersHeader = Utilities.InstantiatePrefab("AllianceMemberHeader").GetComponent<AllianceMembersHeader>();
		_membersHeader.GetBackButtonListener().onClick -= OnBackClick;
		_membersHeader.GetBackButtonListener().onClick += OnBackClick;
		_membersHeader.GetAllianceButtonListener().onClick -= OnAllianceActionClick;
		_membersHeader.GetAllianceButtonListener().onClick += OnAllianceActionClick;
		widgets.Add(_membersHeader.gameObject);

		AddPadding(widgets, 845, 17);

		_scrollTable = Utilities.InstantiatePrefab("LeaderboardTable", gameObject, true).GetComponent<LeaderboardTable>();
		_scrollTable.Init("AllianceMembersRow", 845, 340, LeaderboardTable.BackgroundType.NORMAL);

		widgets.Add(_scrollTable.gameObject);

		_tableColumn.AddWidgetsInOrder(widgets, true);
	}

	private void OnBackClick(GameObject go)
	{
		Leaderboards.TriggerChangeViewMode(LeaderboardsScreen.CurrentViewMode.ALLIANCES);
	}

	/// <summary>
	/// Only MEMBER opens a Leave dialog and only NOT_A_MEMBER opens a Join dialog; in the full or
	/// already-in-another modes the button does nothing. The dialog gets the type, the dismissal
	/// callback, the viewer's id and the viewed alliance id.
	/// </summary>
	private void OnAllianceActionClick(GameObject go)
	{
		if (_membersHeader.MemberMode == AllianceMembersHeader.Mode.MEMBER)
		{
			object[] arguments = new object[] { AllianceDialogMediatedUI.AllianceDialogType.Leave, (AllianceDialogMediatedUI.DialogDismissedCallBack)AllianceButtonCallback, SettlementService.GetUserId(), AllianceToViewId };
			GameObject dialog = _stateManager.InstantiateUI("AllianceDialog", arguments);
			_stateManager.ShowUI(dialog);
		}
		else if (_membersHeader.MemberMode == AllianceMembersHeader.Mode.NOT_A_MEMBER)
		{
			object[] arguments = new object[] { AllianceDialogMediatedUI.AllianceDialogType.Join, (AllianceDialogMediatedUI.DialogDismissedCallBack)AllianceButtonCallback, SettlementService.GetUserId(), AllianceToViewId };
			GameObject dialog = _stateManager.InstantiateUI("AllianceDialog", arguments);
			_stateManager.ShowUI(dialog);
		}
	}

	/// <summary>
	/// The target is the base class's currently selected row id.
	/// </summary>
	private void OnKickMemberClick(GameObject go)
	{
		object[] arguments = new object[] { AllianceDialogMediatedUI.AllianceDialogType.Kick, (AllianceDialogMediatedUI.DialogDismissedCallBack)AllianceButtonCallback, _selectedRowId, AllianceToViewId };
		GameObject dialog = _stateManager.InstantiateUI("AllianceDialog", arguments);
		_stateManager.ShowUI(dialog);
	}

	/// <summary>
	/// The flag is set before the request so the response can be matched to it.
	/// </summary>
	private void OnAcceptMemberClick(GameObject go)
	{
		_acceptOrRejectInProgress = true;
		(_mediator as AllianceMembersViewMediator).DecideAlliance(_selectedRowId, true);
	}
	
	private void OnRejectMemberClick(GameObject go)
	{
		_acceptOrRejectInProgress = true;
		(_mediator as AllianceMembersViewMediator).DecideAlliance(_selectedRowId, false);
	}

	/// <summary>
	/// Cancelled dialogs do nothing. A confirmed leave while the table holds one row returns to the
	/// alliance list instead of reloading; any other confirmed action reloads the view.
	/// </summary>
	private void AllianceButtonCallback(AllianceDialogMediatedUI.AllianceDialogType dialogType, bool confirmed)
	{
		if (confirmed)
		{
			if (dialogType == AllianceDialogMediatedUI.AllianceDialogType.Leave && _rankingsData.Count == 1)
			{
				Leaderboards.TriggerChangeViewMode(LeaderboardsScreen.CurrentViewMode.ALLIANCES);
			}
			else
			{
				RefreshAfterAllianceChange();
			}
		}
	}

	/// <summary>
	/// Refreshes on both outcomes of error, then clears the flag so later responses are ignored.
	/// </summary>
	public void OnAllianceResponse(bool error)
	{
		if (_acceptOrRejectInProgress)
		{
			RefreshAfterAllianceChange();
			_acceptOrRejectInProgress = false;
		}
	}

	/// <summary>
	/// The mediator flag is set before Refresh, which is where RefreshData runs; if a refresh is
	/// already in progress, Refresh does nothing, but the cache is still cleared.
	/// </summary>
	private void RefreshAfterAllianceChange()
	{
		(_mediator as AllianceMembersViewMediator).ForceAllianceInfoRefresh = true;
		AllianceMembers.Clear();
		_allianceInfo = null;
		Refresh();
	}

	protected override void CheckReadyForInput()
	{
		if (!RefreshInProgress)
		{
		}
	}
	
}
