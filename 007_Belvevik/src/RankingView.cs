/*
 * Abstract base for a leaderboard view with a top-three table and a scrolling ranking table, which
 * loads pages of rows around those it already holds. A view-mode broadcast turns it on when the
 * mode bits overlap its own configured mode. It then registers the mediator's events and calls
 * Refresh, which clears both lists, fades the table out and arms a network timeout. Scrolling to
 * either end requests an earlier or later page through GetMoreLeaderboardData.
 * ResetLeaderboardState rebinds the lists, hides the spinner, fades the table in and cancels the
 * timeout, while a timeout clears everything and shows an error alert.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using UnityEngine;

public abstract class RankingView : MediatedUi, IMediatedWidget
{
	/// <summary>
	/// Mode bits this view answers to; OnViewModeChangeHandler compares them with the broadcast
	/// mode by bitwise AND.
	/// </summary>
	[SerializeField]
	protected LeaderboardsScreen.CurrentViewMode myViewMode;

	[SerializeField]
	protected UISprite _tableColumnNetworkSpinner;

	protected DigitWidgetContainer _tableColumn;

	protected LeaderboardTable _topThreeTable;

	protected LeaderboardTable _scrollTable;


	/// <summary>
	/// True from a Refresh or page request until ResetLeaderboardState runs; both scroll handlers
	/// skip loading while it is set.
	/// </summary>
	protected bool _refreshTableInProgress;

	protected int _currentPosition;

	/// <summary>
	/// Set for one second after each page request and cleared by UnblockScroll, so a burst of
	/// scroll events sends a single request.
	/// </summary>
	private bool _blockLoadDataOnScroll;

	/// <summary>
	/// List index of the selected row, or -1 when nothing is selected; kept together with
	/// _selectedRowId.
	/// </summary>
	protected int _selectedIndex = -1;

	protected string _selectedRowId = string.Empty;

	protected FixedSizeList<object> _topThreeData = new FixedSizeList<object>(3);

	/// <summary>
	/// Each element is cast to LeaderboardRowData wherever it is read, so only that type may be
	/// stored here.
	/// </summary>
	protected FixedSizeList<object> _rankingsData = new FixedSizeList<object>(MAX_ROW_COUNT);

	/// <summary>
	/// Number of rows asked for per scroll page.
	/// </summary>
	protected int _dataSize = 50;

	protected static readonly int MAX_ROW_COUNT = 500;

	/// <summary>
	/// Seconds before OnNetworkTimeout fires and resets the view with an error alert.
	/// </summary>
	protected static readonly float NETWORK_TIMEOUT = 20f;

	public virtual GameObject TableGroup
	{
		get
		{
			if (_tableColumn != null)
			{
				return _tableColumn.gameObject;
			}
			return null;
		}
	}

	public LeaderboardsScreen.CurrentViewMode ViewMode { get; set; }

	public virtual bool RefreshInProgress
	{
		get
		{
			return _refreshTableInProgress;
		}
	}

	public int CurrentPosition
	{
		get
		{
			return _currentPosition;
		}
		protected set
		{
			_currentPosition = value;
		}
	}

	public int DataSize
	{
		get
		{
			return _dataSize;
		}
		protected set
		{
			_dataSize = value;
		}
	}

	/// <summary>
	/// Earlier pages are only requested while the first loaded position is greater than this;
	/// Awoken sets it to 4.
	/// </summary>
	protected int DontScrollUpPastPosition { get; set; }

	protected override void Awoken()
	{
		base.Awoken();
		// Removing before adding keeps a single registration even if Awoken runs more than once;
		// OnDestroy removes it again.
		Belvevik.Kotr.Events.Leaderboards.OnViewModeChangedDelegate -= OnViewModeChangeHandler;
		Belvevik.Kotr.Events.Leaderboards.OnViewModeChangedDelegate += OnViewModeChangeHandler;
		DontScrollUpPastPosition = 4;
	}

	protected void AddScrollListeners()
	{
		// Same remove-then-add pattern, so repeated calls never attach the scroll handlers twice.
		RemoveScrollListeners();
		_scrollTable.Table.onBeginScroll += OnBeginScroll;
		_scrollTable.Table.onEndScroll += OnEndScroll;
	}

	protected void RemoveScrollListeners()
	{
		_scrollTable.Table.onBeginScroll -= OnBeginScroll;
		_scrollTable.Table.onEndScroll -= OnEndScroll;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Belvevik.Kotr.Events.Leaderboards.OnViewModeChangedDelegate -= OnViewModeChangeHandler;
	}

	protected void AddAlphaPanel(GameObject go)
	{
		// An existing panel is left untouched, alpha included; a new one starts fully transparent
		// with cascadeAlpha on.
		if (go.GetComponent<UIPanel>() == null)
		{
			UIPanel uIPanel = go.AddComponent<UIPanel>();
			uIPanel.cascadeAlpha = true;
			uIPanel.alpha = 0f;
		}
	}

	protected void FadePanelIn(GameObject go)
	{
		AddAlphaPanel(go);
		go.SetActive(true);
		TweenAlpha tweenAlpha = TweenAlpha.Begin(go, 0.25f, 1f);
		// Clears any finish callback left on the alpha tween by an earlier fade-out, so the panel
		// is not deactivated when this fade-in ends.
		tweenAlpha.onFinished = null;
	}

	protected void FadePanelOut(GameObject go)
	{
		AddAlphaPanel(go);
		TweenAlpha tweenAlpha = TweenAlpha.Begin(go, 0.25f, 0f);
		// The object is deactivated only once the 0.25 s fade to zero has finished.
		tweenAlpha.onFinished = OnFadePanelOutComplete;
	}

	protected void OnFadePanelOutComplete(UITweener tween)
	{
		tween.gameObject.SetActive(false);
	}

	public virtual void OnViewModeChangeHandler(LeaderboardsScreen.CurrentViewMode viewMode)
	{
		ViewMode = viewMode;
		// The mediator is created lazily on the first mode change that finds it missing.
		if (_mediator == null)
		{
			InitWidgetMediator();
		}
		// The view activates when any bit of the new mode matches its own; otherwise only the
		// mediator's events are removed.
		if ((ViewMode & myViewMode) > 0)
		{
			UIPanel component = TableGroup.GetComponent<UIPanel>();
			if (component != null)
			{
				// Hides the table at once instead of letting old rows show while Refresh fades it
				// out.
				component.alpha = 0f;
			}
			(_mediator as RankingViewMediator).RegisterEvents();
			Refresh();
		}
		else
		{
			(_mediator as RankingViewMediator).RemoveEvents();
		}
	}

	protected void OnBeginScroll(GameObject go)
	{
		if (!RefreshInProgress && !_blockLoadDataOnScroll)
		{
			int firstLoadedPosition = GetFirstLoadedPosition();
			// Example with DataSize 50: first position 120 gives a request for (70, 50); first
			// position 30 gives (0, 30); positions of 4 or less request nothing.
			if (firstLoadedPosition > DontScrollUpPastPosition)
			{
				if (firstLoadedPosition - DataSize > 0)
				{
					GetMoreLeaderboardData(firstLoadedPosition - DataSize, DataSize);
				}
				else
				{
					GetMoreLeaderboardData(0, firstLoadedPosition);
				}
			}
		}
	}

	protected void OnEndScroll(GameObject go)
	{
		if (!RefreshInProgress && !_blockLoadDataOnScroll)
		{
			// With rows loaded, the next page starts at the last loaded position, e.g. last
			// position 150 requests (150, 50); an empty list starts from 0.
			if (_rankingsData != null && _rankingsData.Count > 0)
			{
				int lastLoadedPosition = GetLastLoadedPosition();
				GetMoreLeaderboardData(lastLoadedPosition, DataSize);
			}
			else if (_rankingsData.Count == 0)
			{
				GetMoreLeaderboardData(0, DataSize);
			}
		}
	}

	public int GetFirstLoadedPosition()
	{
		return GetPositionAtIndex(_rankingsData, 0);
	}

	public int GetLastLoadedPosition()
	{
		// On an empty list the index is -1, and GetPositionAtIndex then returns 0.
		return GetPositionAtIndex(_rankingsData, _rankingsData.Count - 1);
	}

	protected int GetPositionAtIndex(FixedSizeList<object> data, int index)
	{
		// Null data or an out-of-range index yields 0 rather than throwing.
		if (data != null && index >= 0 && data.Count > index)
		{
			return ((LeaderboardRowData)data[index]).position;
		}
		return 0;
	}

	/// <summary>
	/// The base version only does the bookkeeping for a request and fetches nothing itself. It
	/// marks a refresh in progress, shows the spinner and stops dragging. It also restarts the
	/// timeout and blocks scroll loading for one second.
	/// </summary>
	protected virtual void GetMoreLeaderboardData(int position, int count)
	{
		_refreshTableInProgress = true;
		_tableColumnNetworkSpinner.gameObject.SetActive(true);
		_scrollTable.Table.DragContentSetActive(false);
		try
		{
			// Cancelling first restarts the timeout rather than queueing a second call. Invoke and
			// CancelInvoke find methods by their name strings, so renaming OnNetworkTimeout or
			// UnblockScroll silently breaks them.
			if (IsInvoking("OnNetworkTimeout"))
			{
				CancelInvoke("OnNetworkTimeout");
			}
		}
		catch (System.Exception ex)
		{
			Logger.LogUi(LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke OnNetworkTimeout (msg: {0})", ex.Message));
		}
		Invoke("OnNetworkTimeout", NETWORK_TIMEOUT);
		_blockLoadDataOnScroll = true;
		Invoke("UnblockScroll", 1f);
	}

	protected void UnblockScroll()
	{
		_blockLoadDataOnScroll = false;
	}

	public virtual void UpdateKingdomInfoForRow(string userId, KingdomInfo info)
	{
		// Top-three rows are searched first; an id found there is not also looked for in the
		// scroll list.
		int indexForRow = GetIndexForRow(_topThreeData, userId);
		if (indexForRow == -1)
		{
			indexForRow = GetIndexForRow(_rankingsData, userId);
			if (indexForRow == -1)
			{
				return;
			}
			LeaderboardRowData data = (LeaderboardRowData)_rankingsData[indexForRow];
			UpdateLeaderboardDataWithKingdomInfo(data, userId, info);
			// Redraws only the changed element instead of rebinding the whole list.
			_scrollTable.Table.UpdateElement(_rankingsData[indexForRow], indexForRow);
		}
		else
		{
			LeaderboardRowData data2 = (LeaderboardRowData)_topThreeData[indexForRow];
			UpdateLeaderboardDataWithKingdomInfo(data2, userId, info);
			if (_topThreeTable != null)
			{
				_topThreeTable.Table.UpdateElement(_topThreeData[indexForRow], indexForRow);
			}
		}
	}

	protected virtual void UpdateLeaderboardDataWithKingdomInfo(LeaderboardRowData data, string userId, KingdomInfo info)
	{
		// Without a mediator the row is left unchanged, since attackability comes from the
		// mediator.
		if (_mediator != null)
		{
			data.userID = userId;
			data.playerName = info.Name;
			data.level = info.Level;
			// Default kingdom info clears the map point instead of copying its position.
			if (info.IsDefault)
			{
				data.mapPoint = null;
			}
			else
			{
				data.mapPoint = info.Position;
			}
			data.canAttack = (_mediator as RankingViewMediator).CanAttackLevel(info.Level);
		}
	}

	protected int GetIndexForRow(List<object> data, string rowId)
	{
		if (data == null)
		{
			return -1;
		}
		int result = -1;
		int index = 0;
		// Linear scan that returns the index of the first row whose rowId equals rowId, or -1;
		// each element must be LeaderboardRowData with a non-null rowId.
		using (List<object>.Enumerator enumerator = data.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				if (((LeaderboardRowData)enumerator.Current).rowId.Equals(rowId))
				{
					result = index;
					break;
				}
				index++;
			}
		}
		return result;
	}

	protected void OnTopThreeRowClick(GameObject go)
	{
		OnRowClickHandler(go, _topThreeData, _topThreeTable);
	}

	protected void OnScrollRowClick(GameObject go)
	{
		OnRowClickHandler(go, _rankingsData, _scrollTable);
	}

	protected void UnselectOldIndex()
	{
		// The old index is saved before the reset so it can still be cleared. It is cleared in
		// both lists wherever it is in range, because the stored index doesn't record which list
		// it came from.
		int selectedIndex = _selectedIndex;
		_selectedRowId = string.Empty;
		_selectedIndex = -1;
		if (selectedIndex != -1)
		{
			if (selectedIndex <= _topThreeData.Count - 1)
			{
				((LeaderboardRowData)_topThreeData[selectedIndex]).selected = false;
				_topThreeTable.Table.UpdateElement(_topThreeData[selectedIndex], selectedIndex);
			}
			if (selectedIndex <= _rankingsData.Count - 1)
			{
				((LeaderboardRowData)_rankingsData[selectedIndex]).selected = false;
				_scrollTable.Table.UpdateElement(_rankingsData[selectedIndex], selectedIndex);
			}
		}
	}

	private void OnRowClickHandler(GameObject go, FixedSizeList<object> data, LeaderboardTable table)
	{
		string rowId = go.GetComponent<LeaderboardRow>().RowId;
		// Clicking the row that is already selected does nothing; the selection moves but is never
		// toggled off here.
		if (string.IsNullOrEmpty(_selectedRowId) || !_selectedRowId.Equals(rowId))
		{
			UnselectOldIndex();
			_selectedRowId = rowId;
			// The index comes from the row widget's IDigitScrollWidget.Index and must be valid for
			// the list passed in.
			_selectedIndex = (go.GetComponent(typeof(IDigitScrollWidget)) as IDigitScrollWidget).Index;
			((LeaderboardRowData)data[_selectedIndex]).selected = true;
			table.Table.UpdateElement(data[_selectedIndex], _selectedIndex);
		}
	}

	protected void SortData()
	{
		// Both lists sort ascending by position, e.g. positions 7, 2, 5 become 2, 5, 7.
		_topThreeData.Sort(delegate(object x, object y)
		{
			int position = ((LeaderboardRowData)x).position;
			int position2 = ((LeaderboardRowData)y).position;
			return position.CompareTo(position2);
		});
		_rankingsData.Sort(delegate(object x, object y)
		{
			int position = ((LeaderboardRowData)x).position;
			int position2 = ((LeaderboardRowData)y).position;
			return position.CompareTo(position2);
		});
	}

	protected GameObject AddPadding(List<GameObject> widgets, int width, int height)
	{
		// Instantiates a padding spacer sized width by height, appends it to widgets and returns
		// its GameObject.
		PaddingWidget component = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
		component.PaddingWidthHeight = new Vector2(width, height);
		widgets.Add(component.gameObject);
		return component.gameObject;
	}

	public virtual void ResetLeaderboardState()
	{
		if (_scrollTable != null)
		{
			// Re-enables dragging and rebinds the current rows so the table shows whatever is
			// loaded now.
			_scrollTable.Table.DragContentSetActive(true);
			_scrollTable.Table.SetDataList(_rankingsData);
		}
		_tableColumnNetworkSpinner.gameObject.SetActive(false);
		_refreshTableInProgress = false;
		if (_topThreeTable != null)
		{
			_topThreeTable.Table.SetDataList(_topThreeData);
		}
		if (TableGroup != null)
		{
			FadePanelIn(TableGroup);
		}
		// Drops the pending timeout, since the view is no longer waiting on a response.
		try
		{
			if (IsInvoking("OnNetworkTimeout"))
			{
				CancelInvoke("OnNetworkTimeout");
			}
		}
		catch (System.Exception ex)
		{
			Logger.LogUi(LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke OnNetworkTimeout (msg: {0})", ex.Message));
		}
	}

	protected virtual void Refresh()
	{
		// Both lists are emptied and rebound first, so the tables show nothing while new data is
		// requested.
		_rankingsData.Clear();
		_topThreeData.Clear();
		_scrollTable.Table.SetDataList(_rankingsData);
		if (_topThreeTable != null)
		{
			_topThreeTable.Table.SetDataList(_topThreeData);
		}
		_refreshTableInProgress = true;
		_tableColumnNetworkSpinner.gameObject.SetActive(true);
		FadePanelOut(TableGroup);
		try
		{
			if (IsInvoking("OnNetworkTimeout"))
			{
				CancelInvoke("OnNetworkTimeout");
			}
		}
		catch (System.Exception ex)
		{
			Logger.LogUi(LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke OnNetworkTimeout (msg: {0})", ex.Message));
		}
		// Armed last; ResetLeaderboardState cancels it, and if it fires first ResetViewOnError
		// runs.
		Invoke("OnNetworkTimeout", NETWORK_TIMEOUT);
	}

	protected void OnNetworkTimeout()
	{
		ResetViewOnError();
	}

	public virtual void ResetViewOnError()
	{
		// Drops any partly loaded rows before resetting, so the error state shows empty tables.
		_topThreeData.Clear();
		_rankingsData.Clear();
		ResetLeaderboardState();
		Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_message_title"), L10NUtils.Localize("leaderboards_timeout_error"), 0L);
	}

	public abstract void InitWidgetMediator();

	public abstract void DestroyWidgetMediator();

	protected abstract void CheckReadyForInput();

	public abstract void OnLeaderboardUpdate(LeaderboardData leaderboard, int ourPosition);
}
