/*
 * Displays a scrolling list of commanders in the roster screen and passes add, remove and enlist
 * clicks to a mediator. The mediator is created lazily when the roster mode is entered, then
 * pushes data back through UpdateCommanderPanels. That method builds one data entry per commander,
 * optionally leaving out those for the MICROSOFT platform, and updates a six-slot active
 * indicator. The _forceUpdate flag defers a refresh to the next Update while a mediator exists and
 * the panel is active. The filter toggle and OnEnable both set that flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events;

public class CommanderRosterPanel : MediatedUi, IMediatedWidget 
{
	private CommanderRosterPanelMediator _rosterPanelMediator;
	private bool _forceUpdate = false;

	[SerializeField]
	private DigitScrollList _itemList;
	[SerializeField]
	private UIPanel _itemsPanel;
	[SerializeField]
	private PrefabInstantiator _rosterIndicatorHolder;

	private UIAtlas _commanderAtlas;
	private UIAtlas _lootAtlas;
	private RosterActiveIndicatorWidget _indicatorWidget;

	[SerializeField]
	private UIEventListener _filterButtonEL;
	[SerializeField]
	private UILabel _filterButtonLabel;
	/// <summary>
	/// When true, commanders whose spec platform is MICROSOFT are left out of the list. OnEnable
	/// resets it to false.
	/// </summary>
	private bool _filterLockedXplatformCommanders = false;


	/// <summary>
	/// One-shot flag: the next UpdateCommanderPanels scrolls to the chosen locked commander and
	/// clears the flag.
	/// </summary>
	public bool AnimateToUnlockableCommander = false;

	public void InitWidgetMediator()
	{
		// Returns early if a mediator already exists, so repeated mode-change events cannot create
		// a second one.
		if (_mediator != null)
			return;
		
		_rosterPanelMediator = new CommanderRosterPanelMediator(this);
		_mediator = _rosterPanelMediator;

		//updates our network buttons on reattempts (when we lose and reacquire connection)
		NotifyNetworkActivityComplete();

		if (_mediator != null && gameObject.activeInHierarchy)
			_rosterPanelMediator.UpdateContents();
	}

	public void DestroyWidgetMediator()
	{
		_rosterPanelMediator = null;
		RemoveMediator();
	}

	/// <summary>
	/// Waits two frames so the list widgets are laid out for the new data. Any collider without a
	/// drag component then gets one pointing at the list's draggable panel, so dragging on a card
	/// scrolls the list.
	/// </summary>
	System.Collections.IEnumerator FixBoxColliders()
	{
		yield return null; /*We wait for everything to be updated, so DragPanel knows who is indood*/
		yield return null;

		/*Find los colisionadores, and add the drag ones if they lack it*/
		foreach(GameObject go in _itemList.GetWidgetGameObjects())
		{
			go.GetComponent<CommanderVisuals>().SetBGClickToArmyView();
			foreach(BoxCollider bo in go.GetComponentsInChildren<BoxCollider>())
			{
				if(bo.GetComponent<UIDragPanelContents>() == null)
				{
					bo.gameObject.AddComponent<UIDragPanelContents>().draggablePanel = _itemList.GetDraggablePanel();
				}
			}
		}
	}

	protected override void Awoken()
	{
		// Unsubscribing before subscribing keeps a single subscription if this runs more than
		// once. OnDestroy removes it.
		CommandersScreenEvent.OnScreenModeChangedDelegate -= OnScreenModeChanged;
		CommandersScreenEvent.OnScreenModeChangedDelegate += OnScreenModeChanged;

		// Toggling only flips the flag and the label. The list itself is rebuilt on the next
		// Update through _forceUpdate.
		_filterButtonEL.onClick += (go) =>
		{
			_filterLockedXplatformCommanders = !_filterLockedXplatformCommanders;
			_forceUpdate = true;
			_filterButtonLabel.text = _filterLockedXplatformCommanders ? 
				Belvevik.Shared.Utility.Locale.L10NUtils.Localize("roster_filter_all") : Belvevik.Shared.Utility.Locale.L10NUtils.Localize("roster_filter_special");
		};
		

		_itemList.WidgetName = "CommanderVisuals";
		_itemList.Init();
		UIPanel parentPanel = _itemList.GetClippingPanel();

		// All widgets are created by Init, so the roster state, clipping panel and click delegates
		// are wired once here. Later data changes only reuse these widgets.
		foreach (GameObject commanderWidgetGO in _itemList.GetWidgetGameObjects())
		{
			CommanderVisuals cws = commanderWidgetGO.GetComponent<CommanderVisuals>();
			cws.SetVisualsState(CommanderVisuals.CommanderVisualsState.CVS_ROSTER);
			cws.SetParentPanel(parentPanel);

			cws.AddDelegate   += HandleAddClick;
			cws.RemoveDelegate += HandleRemoveClick;
			cws.EnlistDelegate += HandleEnlistClick;
		}


		_indicatorWidget = _rosterIndicatorHolder.InstantiatePrefab<RosterActiveIndicatorWidget>();
		// Six indicator slots with none active until the first data update passes numActive.
		_indicatorWidget.Init(6, 0);
	}

	public void UpdateCommanderPanels(List<CommanderData> commanderInfos, int numFreeSlots, int numActive, Belvevik.Kotr.Model.Resources resources)
	{
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(FixBoxColliders());
		}
		List<System.Object> commanderVisualsData = new List<object>();

		// Position in the filtered list of a locked MICROSOFT-platform commander, used as the
		// scroll target. It stays 0 when none is found, which is always the case while the filter
		// is on, since those commanders are skipped. For commanders A, B and C where B is locked
		// and MICROSOFT, it becomes 1.
		int foundFilteredLockedIdx = 0;
		int found = 0;

		foreach(CommanderData commanderData in commanderInfos)
		{
			if ((_filterLockedXplatformCommanders && commanderData.Spec.AvailablePlatform == CommanderSpec.Platform.MICROSOFT))
				continue;

			commanderVisualsData.Add(new CommanderVisuals.CommanderVisualsData(){ CommanderData = commanderData, NumFreeSlots = numFreeSlots, CurrentResources = resources } );

			if (foundFilteredLockedIdx == 0 && commanderData.IsLocked && commanderData.Spec.AvailablePlatform == CommanderSpec.Platform.MICROSOFT)
				foundFilteredLockedIdx = found;
											
			++found;
		}

		_itemList.SetDataList(commanderVisualsData);
		_indicatorWidget.Init(6, numActive);
		if (AnimateToUnlockableCommander)
		{
			AnimateToUnlockableCommander = false;
			_itemList.ScrollTo(foundFilteredLockedIdx);//Default trying to point to the Next To Unlock locked commander
		}
	}

	private void HandleEnlistClick(int commanderId)
	{
		_rosterPanelMediator.EnlistCommander(commanderId);
	}

	private void HandleAddClick(int commanderId)
	{
		_rosterPanelMediator.AddCommanderToRoster(commanderId);
	}

	private void HandleRemoveClick(int commanderId)
	{
		_rosterPanelMediator.RemoveCommanderFromRoster(commanderId);
	}

	void OnEnable()
	{
		// Every activation starts unfiltered and schedules one refresh for the first Update after
		// this.
		_forceUpdate = true;
		_filterLockedXplatformCommanders = false;
		_filterButtonLabel.text = _filterLockedXplatformCommanders ? 
			Belvevik.Shared.Utility.Locale.L10NUtils.Localize("roster_filter_all") : Belvevik.Shared.Utility.Locale.L10NUtils.Localize("roster_filter_special");
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		CommandersScreenEvent.OnScreenModeChangedDelegate -= OnScreenModeChanged;
	}
	
	private void OnScreenModeChanged(CommandersScreen.ScreenMode mode, params object[] args)
	{
		//fires on enter and exit screen, regardless of who it was intended for
		if(mode == CommandersScreen.ScreenMode.ROSTER)
		{
			if(_rosterPanelMediator != null)
			{
				_rosterPanelMediator.UpdateContents();
			}
			else
			{
				InitWidgetMediator();
			}
		}
	}
	
	void Update()
	{
		// The flag stays set while the panel is inactive or has no mediator, so the refresh
		// happens once both conditions hold.
		if(_forceUpdate && _mediator != null && gameObject.activeInHierarchy)
		{
			_rosterPanelMediator.UpdateContents();
			UpdateCommanderTextures();
			_forceUpdate = false;
		}
	}

	public void NotifyNetworkActivityComplete()
	{
		foreach(GameObject go in _itemList.GetWidgetGameObjects())
		{
			go.GetComponent<CommanderVisuals>().NotifyNetworkActivityComplete();
		}
	}

	public void UpdateCommanderTextures()
	{
		foreach(GameObject go in _itemList.GetWidgetGameObjects())
		{
			go.GetComponent<CommanderVisuals>().RefreshImage();
		}
	}

	/// <summary>
	/// The atlases are stored in fields, and each existing list widget gets them right away.
	/// </summary>
	public void SetAtlasRefs(UIAtlas commanderAtlas, UIAtlas lootAtlas)
	{
		_commanderAtlas = commanderAtlas;
		_lootAtlas = lootAtlas;

		foreach(GameObject go in _itemList.GetWidgetGameObjects())
		{
			go.GetComponent<CommanderVisuals>().SetAtlasRefs(commanderAtlas, lootAtlas);
		}
	}
}
