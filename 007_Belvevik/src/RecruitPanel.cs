/*
 * Fills a scrolling list of recruit columns, one per unit, and relays panel-wide state to them.
 * UpdateTroopPanels builds a RecruitColumnData for each unit, with counts taken from the mediator,
 * and hands the list to the scroll list. The atlas setter, the stats toggle and military-screen
 * view changes are pushed to every column widget. A recruit click asks the mediator whether
 * recruiting is possible, then either starts it or re-enables the columns, and in both cases
 * closes the military screen. After OnEnable, Update asks the mediator to refresh the contents
 * once.
 */
using UnityEngine;
using System.Collections.Generic;

using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;

using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using Belvevik.Kotr.Events;

using Belvevik.StateManager.API;

using Resources = Belvevik.Kotr.Model.Resources;

public class RecruitPanel : MediatedUi, IMediatedWidget
{
	
	[SerializeField] private DigitScrollList _itemList;
	[SerializeField] private UIPanel _itemsPanel;

	[SerializeField] private RadioButton _statsButton;

	private IUIStateManager _stateManager;
	private TutorialManager _tutorialManager;
	
	private RecruitPanelMediator _recruitPanelMediator;

	private List<object> _itemListData = new List<object>();

	/// <summary>
	/// Starts true and is reset by OnEnable, so the first Update after each enable refreshes the
	/// contents once a mediator exists.
	/// </summary>
	private bool forceUpdate = true;
	/// <summary>
	/// The stats widgets are inactive at Start, so the collider fix runs again the first time stats
	/// are turned on.
	/// </summary>
	private bool statsViewEverClicked;
	
	private UIAtlas _troopAtlas;
	public UIAtlas TroopAtlas
	{
		get
		{
			return _troopAtlas;
		}
		set
		{
			// The atlas goes to both the live column widgets and the stored data, so columns
			// rebuilt from the data later get it as well.
			_troopAtlas = value;
			UpdateTroopAtlas();
			_itemsPanel.Refresh();
		}
	}
	
	private void UpdateTroopAtlas()
	{
		foreach(GameObject go in _itemList.GetWidgetGameObjects())
		{
			go.GetComponent<RecruitColumn>().SetTroopAtlas(_troopAtlas);
		}
		
		foreach(object d in _itemListData)
		{
			RecruitColumn.RecruitColumnData troops = (RecruitColumn.RecruitColumnData)d;
			troops.TroopAtlas = _troopAtlas;
		}
		
		// Turning the panel off and on runs its OnDisable and OnEnable.
		_itemsPanel.enabled = false;
		_itemsPanel.enabled = true;
	}
	
    public void InitWidgetMediator()
    {
        // The mediator is created only once. The contents are fetched right away only if the panel
        // is active; otherwise Update does it after the next enable.
        if(_mediator == null)
        {
            _mediator = new RecruitPanelMediator(this);
    	
            _recruitPanelMediator = (RecruitPanelMediator)_mediator;

			NotifyNetworkActivityComplete();
							
			if(_mediator != null && gameObject.activeInHierarchy) 
			{
				_recruitPanelMediator.UpdateContents();
			}
        }
	
    }

	public void DestroyWidgetMediator()
	{
		_recruitPanelMediator = null;
		base.RemoveMediator();
	}
	
	protected override void Awoken()
	{
		// Removing the handler before adding it keeps this instance subscribed once, even if
		// Awoken runs again.
		MilitaryScreenEvent.OnViewModeChangedDelegate -= OnScreenViewModeChanged;
		MilitaryScreenEvent.OnViewModeChangedDelegate += OnScreenViewModeChanged;

		_itemList.WidgetName = "RecruitColumn";
		_itemList.Init();
		
		_statsButton.onStateChange += delegate(bool state, RadioButton button) 
		{ 
			foreach(GameObject go in _itemList.GetWidgetGameObjects())
			{
				go.GetComponent<RecruitColumn>().ToggleStatsView(state);
			}
			
			if(!statsViewEverClicked && state)
			{
				statsViewEverClicked = true;
				StartCoroutine(FixBoxColliders());
			}			
		};
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		MilitaryScreenEvent.OnViewModeChangedDelegate -= OnScreenViewModeChanged;
	}

	/// <summary>
	/// Other view modes leave the columns as they are. ASSIGNMENT maps to the assignment mode and
	/// RECRUITMENT to recruit mode.
	/// </summary>
	private void OnScreenViewModeChanged(MilitaryScreen.View viewMode)
	{
		// We only need to handle the view modes here
		if(viewMode == MilitaryScreen.View.RECRUITMENT || viewMode == MilitaryScreen.View.ASSIGNMENT)
		{
			foreach(GameObject go in _itemList.GetWidgetGameObjects())
			{
				go.GetComponent<RecruitColumn>().CurrentMode = (viewMode == MilitaryScreen.View.ASSIGNMENT) ?
																	RecruitColumn.Mode.ASSIGNMENT :
																	RecruitColumn.Mode.RECRUIT;
			}
		}
	}
	
	void OnEnable()
	{
		forceUpdate = true;
	}

	void Update () 
	{
		if(forceUpdate && _mediator != null && gameObject.activeInHierarchy) 
		{
			_recruitPanelMediator.UpdateContents();
			forceUpdate = false;
		}
	}
	
	
	/// <summary>
	/// Waits two frames, then gives each active child collider without one a UIDragPanelContents
	/// tied to the list's draggable panel, so dragging on it scrolls the list.
	/// GetComponentsInChildren skips inactive objects, so colliders that are hidden at that point
	/// are missed.
	/// </summary>
	System.Collections.IEnumerator FixBoxColliders()
	{
		// hacks to fix up the colliders to not raycast against the entire panel area
		
		yield return null;
		yield return null;
		
		foreach (GameObject go in _itemList.GetWidgetGameObjects())
		{ 
			foreach(BoxCollider bo in go.GetComponentsInChildren<BoxCollider>())
			{
				if (bo.GetComponent<UIDragPanelContents>() == null)
				{
					bo.gameObject.AddComponent<UIDragPanelContents>().draggablePanel = _itemList.GetDraggablePanel();
				}
			}
		}
	}
	
	public void ClearAtlasRefs()
	 {
		// remove the references to the atlas
		TroopAtlas = null;

		foreach(GameObject go in _itemList.GetWidgetGameObjects())
		{
			if(go != null && go.GetComponent<RecruitColumn>() != null)
				go.GetComponent<RecruitColumn>().ClearAtlasRefs();
		}
	 }
	
	void Start()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_tutorialManager = ClientSingleton.Instance.TutorialManager;
		
		StartCoroutine(FixBoxColliders());
	}
	
    public void UpdateTroopPanels(List<UnitInfo> unitInfos, Resources resources, Dictionary<int, string> requiredBuildings, Dictionary<int, string> requiredBuildingIds, int remainingTroopCap, bool troopCapReached)
    {		
		// Every unit id must be a key in both building dictionaries, or the lookup throws. Without
		// a mediator the counts stay 0, so unlocked troops show queue full.
		_itemListData.Clear();
		foreach (UnitInfo unitInfo in unitInfos)
		{
			UnitSpec unitSpec = MilitaryService.GetUnitSpec(unitInfo.Id);
			
			CommanderLevel requiredcommander = CommanderService.GetRequiredLevelToCommandTroop(unitInfo.Id);
			int requiredCommanderLevel = requiredcommander != null ? requiredcommander.Id : 0;
			
			int assigned = 0;
			int reserve = 0;
			int freeSlots = 0;
			int collectSlots = 0;

			if(_mediator != null) 
			{
				assigned = (_mediator as RecruitPanelMediator).GetAssignedCount(unitInfo.Id);
				reserve = (_mediator as RecruitPanelMediator).GetReserveCount(unitInfo.Id);
				freeSlots = (_mediator as RecruitPanelMediator).GetFreeSlotsCount();
				collectSlots = (_mediator as RecruitPanelMediator).GetCollectSlotsCount();
			}

			_itemListData.Add(new RecruitColumn.RecruitColumnData()
            					{
									UnitSpec = unitSpec,
									UnitInfo = unitInfo,
									Resources = resources,
									RequiredBuildingName = requiredBuildings[unitInfo.Id],
									RequiredBuildingId = requiredBuildingIds[unitInfo.Id],
									RequiredCommanderLevel = requiredCommanderLevel,
									RemainingTroopCap = remainingTroopCap,
									TroopCapReached = troopCapReached,
									TroopAtlas = TroopAtlas,
									OnRecruitClick = OnRecruitClick,
									ShowStats = _statsButton,
									assignedCount = assigned,
									reserveCount = reserve,
									freeSlotsCount = freeSlots,
									collectSlotsCount = collectSlots
                				});
        }
        
        // All columns share the same resources and stats toggle objects.
        _itemList.SetDataList(_itemListData);
    }
	
	public void NotifyNetworkActivityComplete()
	{
		foreach(GameObject go in _itemList.GetWidgetGameObjects())
		{
			if(go.GetComponent<RecruitColumn>() != null)
			{
				go.GetComponent<RecruitColumn>().NotifyNetworkActivityComplete();
			}
		}
	}
	
	/// <summary>
	/// When recruiting is not possible, the columns re-enable their recruit widgets. Either way the
	/// military screen is hidden, and once the tutorial is complete the queue window opens unless
	/// it is already showing.
	/// </summary>
	void OnRecruitClick(int unitId, int amount)
	{
		if((_mediator as RecruitPanelMediator).RecruitmentPossible())
		{
			MilitaryService.RecruitUnits(unitId, amount);
    	}
    	else
		{
			NotifyNetworkActivityComplete();
		}
	
		_stateManager.HideUI(_stateManager.GetFromStack("MilitaryScreen"));
		if (_tutorialManager.TutorialComplete && !_stateManager.IsShowing("QueueWindow"))
		{
			GameObject queue = _stateManager.InstantiateUI("QueueWindow");
			_stateManager.ShowUI(queue);
		}
	}
}
