/*
 * Drives a login defence report panel: five commander slots (keep plus four resource districts)
 * and a horizontal scroll list of attacker sigils, one per report. Awake builds the scroll list
 * and commander buttons and wires the confirm and view-all buttons. After that, callers may use
 * SetCommanderHudAtlas and SetData, since both rely on the buttons and list that Awake creates.
 * SetData copies the report data into the buttons and list items and switches between the
 * populated and empty layouts. Confirm closes the login report screen, and view-all opens the full
 * reports list.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class CommandersAndReportListWidget : MonoBehaviour
{
	private static readonly string SIGIL_RES_ID = "DefenceSigilButton";
	private static readonly string DEFENDED_AGAINST_LOC_KEY = "login_report_attacks_desc";
	[SerializeField]
	private UILabel _defendedAgainstLabel;
	[SerializeField]
	private PrefabInstantiator _reportsListHolder;
	[SerializeField]
	private UIEventListener _viewAllButton;
	
	[SerializeField]
	private UILabel _noAttacksLabel;
	
	[SerializeField]
	private PrefabInstantiator _keepCommanderHolder;
	[SerializeField]
	private PrefabInstantiator _timberCommanderHolder;
	[SerializeField]
	private PrefabInstantiator _stoneCommanderHolder;
	[SerializeField]
	private PrefabInstantiator _oreCommanderHolder;
	[SerializeField]
	private PrefabInstantiator _foodCommanderHolder;
	
	[SerializeField]
	private UIEventListener _confirmButton;
	
	[SerializeField]
	private UISprite _reportsListBg;
	
	[SerializeField] private UILabel _noDefendingCmdrsLabel;
	
	[SerializeField]
	private TweenGroup _showHideTween;
	public TweenGroup ShowHideTween { get { return _showHideTween; } }
	
	/// <summary>
	/// Created in Awake from _reportsListHolder; each item is a DefenceSigilButton prefab.
	/// </summary>
	private DigitScrollList _reportsList;
	private DefenseReportCommanderButton _keepButton;
	private DefenseReportCommanderButton _timberButton;
	private DefenseReportCommanderButton _stoneButton;
	private DefenseReportCommanderButton _oreButton;
	private DefenseReportCommanderButton _foodButton;
	
	private IUIStateManager _stateManager;
	/// <summary>
	/// Kept so SetButton can look up commanders by district after SetData stores it.
	/// </summary>
	private LoginReportData _data;
	
	private void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
		// The clip area and touch collider share these sizes, so drag input matches the visible
		// area.
		const int containerWidth = 405;
		
		const int containerHeight = 80;
		
		_reportsList = _reportsListHolder.InstantiatePrefab<DigitScrollList>();
		_reportsList.WidgetName = SIGIL_RES_ID;
		
		var clippingPanel = _reportsList.GetClippingPanel();
		// Following NGUI's clipRange (centre x, centre y, width, height), the centre (202.5, -40)
		// makes the clip area run from the panel's origin right by 405 and down by 80.
		clippingPanel.clipRange = new Vector4(containerWidth * 0.5f, -containerHeight * 0.5f, containerWidth, containerHeight);
		var boxCollider = _reportsList.GetTouchBoxCollider();
		boxCollider.size = new Vector3(containerWidth, containerHeight, 0);
		// The centre matches the clip rectangle's, and the z offset of -1 puts the collider
		// slightly in front of the content.
		boxCollider.center = new Vector3(containerWidth * 0.5f, -containerHeight * 0.5f, -1);
		_reportsList.ScrollDirection = DigitScrollList.Direction.Horizontal;
		_reportsList.Init();
		var widgetList = _reportsList.GetWidgetGameObjects();
		// Runs after Init, on the widgets Init produced, so each sigil clips to this list and
		// drags it rather than drawing outside the strip.
		foreach(var obj in widgetList)
		{
			obj.GetComponent<DefenceSigilButton>().SetParentClippingPanel(_reportsList.GetClippingPanel(), _reportsList.GetDraggablePanel());
		}
		
		_keepButton = _keepCommanderHolder.InstantiatePrefab<DefenseReportCommanderButton>();
		_timberButton = _timberCommanderHolder.InstantiatePrefab<DefenseReportCommanderButton>();
		_stoneButton = _stoneCommanderHolder.InstantiatePrefab<DefenseReportCommanderButton>();
		_oreButton = _oreCommanderHolder.InstantiatePrefab<DefenseReportCommanderButton>();
		_foodButton = _foodCommanderHolder.InstantiatePrefab<DefenseReportCommanderButton>();
		
		// Removing before adding keeps a single subscription even if Awake's wiring runs again on
		// the same listener.
		_confirmButton.onClick -= OnConfirm;
		_confirmButton.onClick += OnConfirm;
		
		_viewAllButton.onClick -= OnViewAll;
		_viewAllButton.onClick += OnViewAll;
	}
	
	/// <summary>
	/// Closes the login defence report screen by taking its instance from the UI stack.
	/// </summary>
	private void OnConfirm(GameObject go)
	{
		_stateManager.HideUI(_stateManager.GetFromStack(LoginDefenseReportScreen.RES_ID));
	}
	
	/// <summary>
	/// Opens the full battle reports list on top; the current screen is not hidden.
	/// </summary>
	private void OnViewAll(GameObject go)
	{
		GameObject battleReportsListUi = _stateManager.InstantiateUI(ReportsList.RES_ID);
		_stateManager.ShowUI(battleReportsListUi);
	}

	/// <summary>
	/// Applies one atlas to all five commander buttons, so sprite names set later by
	/// SetCommanderData resolve against it.
	/// </summary>
	public void SetCommanderHudAtlas(UIAtlas atlas)
	{
		_keepButton.CommanderHudAtlas = atlas;
		_timberButton.CommanderHudAtlas = atlas;
		_stoneButton.CommanderHudAtlas = atlas;
		_oreButton.CommanderHudAtlas = atlas;
		_foodButton.CommanderHudAtlas = atlas;
	}

	/// <summary>
	/// The report count decides which layout shows: with reports, the list, its background, the
	/// count label and view-all appear; with none, only the "no attacks" label appears. The "no
	/// defending commanders" label depends only on the commanders map being empty.
	/// </summary>
	public void SetData(LoginReportData data)
	{
		_data = data;
		
		SetButton(Utilities.DISTRICT_KEEP, _keepButton);
		SetButton(Utilities.DISTRICT_TIMBER_PRODUCTION, _timberButton);
		SetButton(Utilities.DISTRICT_STONE_PRODUCTION, _stoneButton);
		SetButton(Utilities.DISTRICT_ORE_PRODUCTION, _oreButton);
		SetButton(Utilities.DISTRICT_FOOD_PRODUCTION, _foodButton);
		
		var size = _data.Reports.Count;
		_reportsList.gameObject.SetActive(size > 0);
		
		
		_reportsListBg.gameObject.SetActive(size > 0);
		
		_defendedAgainstLabel.gameObject.SetActive(size > 0);
		_viewAllButton.gameObject.SetActive(size > 0);
		_noAttacksLabel.gameObject.SetActive(size == 0);
		
		_noDefendingCmdrsLabel.gameObject.SetActive(data.Commanders.Count == 0);
		
		if(size > 0)
		{
			// The localized text takes the formatted report count as its single argument.
			_defendedAgainstLabel.text = string.Format(L10NUtils.Localize(DEFENDED_AGAINST_LOC_KEY), L10NUtils.LocalizeNumber(size));

			List<object> dataList = new List<object>(size);

			// Each report becomes one DefenceSigilButtonData, which the list passes to
			// DefenceSigilButton.SetData; the battle id is what its click later opens.
			foreach(var battleReport in _data.Reports)
			{
				DefenceSigilButtonData sigilButtonData = new DefenceSigilButtonData();
				sigilButtonData.userId = battleReport.AttackerId;
				sigilButtonData.info = battleReport.AttackerInfo;
				sigilButtonData.battleId = battleReport.Id;
				
				dataList.Add(sigilButtonData);
			}
			
			_reportsList.SetDataList(dataList);
		}

	}
	
	/// <summary>
	/// A district missing from the commanders map gets a null commander, zero experience and no
	/// battle involvement, which shows the blank slot.
	/// </summary>
	private void SetButton(string districtId, DefenseReportCommanderButton button)
	{
		if(_data.Commanders.ContainsKey(districtId))
		{
			button.SetCommanderData(_data.Commanders[districtId].data, districtId, _data.Commanders[districtId].totalExp, _data.Commanders[districtId].involvedInBattle);
		}
		else
		{
			button.SetCommanderData(null, districtId, 0, false);
		}
	}
}
