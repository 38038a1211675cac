using UnityEngine;
using System.Collections.Generic;
using System;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.View.BattleReport.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.Client;

/// <summary>
/// Lists the player's battle and scout reports under one filter, with unread counts per kind. It
/// keeps a fixed pool of REPORTS_PER_PAGE list items for each report type.
/// </summary>
public class BattleScoutReportView : MediatedUi, IMediatedWidget
{
	/// <summary>
	/// This is both the pool size per report type and the most reports shown per type. Reports past
	/// this count are never displayed.
	/// </summary>
	private static readonly int REPORTS_PER_PAGE = 10;
	
	public enum ReportFilterMode
	{
		ALL,
		ATTACK,
		DEFENSE,
		SCOUT
	}
	
	[SerializeField]
	private UIDraggablePanel _dragPanel;
	[SerializeField]
	private UIPanel _clipPanel;
	[SerializeField]
	private UIGrid _holder;
	
	[SerializeField]
	private GameObject _allUnreadGroup;
	[SerializeField]
	private UILabel _allUnreadLabel;
	
	[SerializeField]
	private GameObject _attackUnreadGroup;
	[SerializeField]
	private UILabel _attackUnreadLabel;
	
	[SerializeField]
	private GameObject _defenseUnreadGroup;
	[SerializeField]
	private UILabel _defenseUnreadLabel;
	
	[SerializeField]
	private GameObject _scoutUnreadGroup;
	[SerializeField]
	private UILabel _scoutUnreadLabel;
	
	private List< ReportListItem[] > reportTypes;
	
	private IUIStateManager _stateManager;
	
	private BattleReportsListMediator _battleReportsListMediator;
	
	public UIAtlas BattleReportAtlas { get; set; }
	
	private ReportFilterMode _filter;

	/// <summary>
	/// Setting the same value again does nothing, so the list is only rebuilt when the filter
	/// actually changes.
	/// </summary>
	public ReportFilterMode Filter 
	{ 
		get {
			return _filter;
		}
		set {
			if (_filter != value) 
			{
				_filter = value;
				UpdateFilter();
			}
		}
	}

	/// <summary>
	/// The panel is reset both before and after repositioning. Items that are switched on or off by
	/// the filter change the content bounds, so the scroll position and scrollbars are recalculated
	/// from the new layout.
	/// </summary>
	private void UpdateFilter()
	{
		_dragPanel.ResetPosition();
		UpdateReports();
		_holder.Reposition(true);
		_dragPanel.ResetPosition();
		_dragPanel.UpdateScrollbars(false);
	}
	
	/// <summary>
	/// Builds every list item up front. Later updates only toggle and refill these pooled items,
	/// and never instantiate new ones.
	/// </summary>
	protected override void Awoken()
	{
		base.Awoken();
		
		_stateManager = ClientSingleton.Instance.UIStateManager;

		// There is one pool per ReportType value. The pool index is the enum's integer value,
		// which is why later lookups cast ReportType to int.
		int reportTypesLength = System.Enum.GetNames(typeof(ReportListItem.ReportType)).Length;
		
		reportTypes = new List< ReportListItem[] >(reportTypesLength);
		
		for (int i = 0; i < reportTypesLength; ++i) 
		{
			ReportListItem[] arr = new ReportListItem[REPORTS_PER_PAGE];
			for (int j = 0; j < REPORTS_PER_PAGE; ++j) 
			{
				// The prefab name is the ReportType name itself, so each enum member needs a
				// prefab with exactly that name.
				arr[j] = Utilities.InstantiatePrefab(((ReportListItem.ReportType)i).ToString(), _holder.gameObject, true).GetComponent<ReportListItem>();
				// Items must point at the drag panel so that dragging on an item scrolls the list.
				arr[j].GetComponent<UIDragPanelContents>().draggablePanel = _dragPanel;
				// Click handlers are bound by pool position: pool 0 opens battle reports and pool
				// 1 opens scout reports. Any other pool gets no click handler.
				if(i == 0)
				{					
					UIEventListener.Get(arr[j].gameObject).onClick += BattleReportSelected;
				}
				else if(i == 1)
				{
					UIEventListener.Get(arr[j].gameObject).onClick += ScoutReportSelected;
				}
				
				// Pooled items start hidden until report data fills them.
				arr[j].gameObject.SetActive(false);
				
			}
			
			reportTypes.Add(arr);
		}
	}
	
	public void InitWidgetMediator()
	{
		_mediator = new BattleReportsListMediator(this);
		_battleReportsListMediator = (BattleReportsListMediator)_mediator;		
		
		UpdateReports();
	}
	
	public void DestroyWidgetMediator()
	{
		RemoveMediator();
		_battleReportsListMediator = null;
	}
	
	private int _unreadAllCount = 0;
	private int _unreadAttackCount = 0;
	private int _unreadDefenseCount = 0;
	private int _unreadScoutCount = 0;
	/// <summary>
	/// Only the overall unread total is reset here. The per-kind counters are reset by the UI
	/// update methods, which the mediator presumably calls back. Battle and scout updates both add
	/// to the overall total.
	/// </summary>
	public void UpdateReports()
	{
		// Does nothing until InitWidgetMediator has run, or after DestroyWidgetMediator.
		if (_battleReportsListMediator != null) 
		{
			_unreadAllCount = 0;
			_battleReportsListMediator.UpdateReports();
		}
	}
	
	public void ClearAtlas()
	{
		BattleReportAtlas = null;
		// Only battle items hold a commander atlas. The cast assumes every item in the BATTLE pool
		// is a BattleReportListItem.
		ReportListItem[] arr = reportTypes[(int)ReportListItem.ReportType.BattleListItem];
		for (int j = 0; j < REPORTS_PER_PAGE; ++j) 
		{
			((BattleReportListItem)arr[j]).CommanderAtlas = null;
		}
	}
	
	public void UpdateBattleReportsUI(List<BattleReport> reports)
	{
		_unreadAttackCount = 0;
		_unreadDefenseCount = 0;
		
		ReportListItem[] battleReportWidgets = reportTypes[(int)ReportListItem.ReportType.BattleListItem];
		for (int j = 0; j < REPORTS_PER_PAGE; ++j) 
		{
			if(j < reports.Count)
			{
				// A report counts as unread while no PlayerPrefs value is stored under "BR_" plus
				// its id. For example, report 42 is read once "BR_42" holds a non-empty string.
				bool unread = string.IsNullOrEmpty(PlayerPrefs.GetString("BR_" + reports[j].Id));
				battleReportWidgets[j].Unread = unread;
				
				if(reports[j].IsAttacker)
				{
					if(unread) ++_unreadAttackCount;
					// Attack reports show under ALL or ATTACK, and defence reports show under ALL
					// or DEFENSE. Hidden reports are still counted as unread.
					battleReportWidgets[j].gameObject.SetActive(_filter == ReportFilterMode.ALL || _filter == ReportFilterMode.ATTACK);
				}
				else
				{
					if(unread) ++_unreadDefenseCount;
					battleReportWidgets[j].gameObject.SetActive(_filter == ReportFilterMode.ALL || _filter == ReportFilterMode.DEFENSE);
				}
				
				((BattleReportListItem)battleReportWidgets[j]).CommanderAtlas = BattleReportAtlas;
				((BattleReportListItem)battleReportWidgets[j]).SetData(reports[j]);
				
				if(unread) ++_unreadAllCount;
			}
			else
			{
				battleReportWidgets[j].gameObject.SetActive(false);
			}
		}
		
		// This is important to order the widgets
		_holder.repositionNow = true;
		
		
		UpdateUnreadCount();
	}
	
	private void UpdateUnreadCount()
	{
		_allUnreadGroup.SetActive(false);
		_allUnreadLabel.text = L10NUtils.LocalizeNumber(_unreadAllCount);
		
		_attackUnreadGroup.SetActive(false);
		_attackUnreadLabel.text = L10NUtils.LocalizeNumber(_unreadAttackCount);
		
		_defenseUnreadGroup.SetActive(false);
		_defenseUnreadLabel.text = L10NUtils.LocalizeNumber(_unreadDefenseCount);
	}
	
	public void UpdateScoutReportsUI(List<ScoutReportData> reports)
	{
		_unreadScoutCount = 0;
		
		ReportListItem[] scoutsReportWidgets = reportTypes[(int)ReportListItem.ReportType.ScoutListItem];
		for (int j = 0; j < REPORTS_PER_PAGE; ++j) 
		{
			if(j < reports.Count)
			{
				// Scout reports are keyed by ScoutTime rather than an id, so two reports with the
				// same time share one read flag.
				bool unread = string.IsNullOrEmpty(PlayerPrefs.GetString("SR_" + reports[j].ScoutTime));
				scoutsReportWidgets[j].Unread = unread;
				scoutsReportWidgets[j].gameObject.SetActive(_filter == ReportFilterMode.ALL || _filter == ReportFilterMode.SCOUT);
				((ScoutReportListItem)scoutsReportWidgets[j]).SetData(reports[j]);
				
				if(unread)
				{
					++_unreadAllCount;
					++_unreadScoutCount;
				}
			}
			else
			{
				scoutsReportWidgets[j].gameObject.SetActive(false);
			}
		}
		
		// This is important to order the widgets
		_holder.repositionNow = true;
		
		
		UpdateUnreadCount();
	}
	
	
	/// <summary>
	/// Opens the full battle report with the shared atlas, then lowers the unread counters locally.
	/// Nothing is written to PlayerPrefs here.
	/// </summary>
	private void BattleReportSelected(GameObject go)
	{
		ReportListItem rli = go.GetComponent<ReportListItem>();
		GameObject battleReportUI = _stateManager.InstantiateUI(BattleReportUI.RES_ID, rli.ReportId, BattleReportAtlas);
		_stateManager.ShowUI(battleReportUI);
		
		bool knockUnreadCount = false;
		if(_filter == ReportFilterMode.ATTACK)
		{
			if(rli.Unread)
			{
				rli.Unread = false;
				_unreadAttackCount--;
				knockUnreadCount = true;
			}
		}
		else if(_filter == ReportFilterMode.DEFENSE)
		{
			if(rli.Unread)
			{
				rli.Unread = false;
				_unreadDefenseCount--;
				knockUnreadCount = true;
			}
		}
		
		if(knockUnreadCount)
		{
			_unreadAllCount--;
		}

		UpdateUnreadCount();
	}
	
	/// <summary>
	/// Opens the scouting screen for the report's target. If the item was unread, it lowers both
	/// the scout and overall counts by one.
	/// </summary>
	private void ScoutReportSelected(GameObject go)
	{
		ScoutReportListItem sri = go.GetComponent<ScoutReportListItem>();

		GameObject scoutingScreenUI = _stateManager.InstantiateUI(ScoutingScreen.RES_ID, sri.ScoutReportData.TargetId, sri.ScoutReportData.TargetName, sri.ScoutReportData);
		_stateManager.ShowUI(scoutingScreenUI);

		if(sri.Unread)
		{
			sri.Unread = false;
			_unreadScoutCount--;
			_unreadAllCount--;
		}
		
		UpdateUnreadCount();
	}
}
