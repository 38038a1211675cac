/*
 * Drives a Unity panel for managing one commander's army, with commander tabs, a troop grid, a
 * slot-editing carousel, loot-slot rental and loot collection. Awoken creates each sub-widget from
 * its prefab holder and wires up their callbacks. Screen-mode events then register with the
 * mediator and build the tabs. A tab click raises onCommanderSwitch, and SwitchCommander loads
 * that commander's data and captures baseline stats. Carousel edits go into a copied slot list
 * that is compared against those baselines and sent through the mediator. The Mode property
 * decides which group of widgets is visible.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Shared.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Object=UnityEngine.Object;

/// <summary>
/// Several handlers check _mediator for null first; the rest assume it is already a
/// CommanderArmyPanelMediator.
/// </summary>
public class CommanderArmyPanel : MediatedUi, IMediatedWidget
{
	// widget references
	[SerializeField] private PrefabInstantiator _commanderVisualsHolder;
	/// <summary>
	/// Each holder instantiates its widget prefab once, in Awoken, and the instance is kept in the
	/// matching field below.
	/// </summary>
	[SerializeField] private PrefabInstantiator _commanderSelectHolder;
	[SerializeField] private PrefabInstantiator _commanderStatusHolder;
	[SerializeField] private PrefabInstantiator _modifySlotHolder;
	[SerializeField] private PrefabInstantiator _troopGridHolder;
	[SerializeField] private PrefabInstantiator _armyPointsHolder;
	[SerializeField] private PrefabInstantiator _armyStatsHolder;
	[SerializeField] private PrefabInstantiator _strongVsHolder;
	[SerializeField] private PrefabInstantiator _lootOverviewHolder;
	[SerializeField] private PrefabInstantiator _lootRentHolder;
	[SerializeField] private PrefabInstantiator _collectLootHolder;
	[SerializeField] private UIEventListener _backButton;

	// refs to instantiated widgets
	private ArmyPoints _armyPointsWidget;
	private StatsInfo _armyStatsInfo;
	private StrongVsWidget _strongVsWidget;
	private CommanderVisuals _commanderVisuals;
	private ModifySlotWidget _modifySlotWidget;
	private TroopGrid _troopGrid;
	private BelvevikScrollTabsWidget _commanderTabWidget;
	private CommanderStatus _commanderStatusWidget;
	private LootSlotOverviewWidget  _lootOverview;
	private CommanderRentSlotWidget _rentSlotWidget;
	private ForceCollectLootWidget _collectLootWidget;

	/// <summary>
	/// One entry per shown roster slot, rebuilt by SetupCommanderTabs. Each entry's id is its index
	/// as a string, which OnTabClick parses back into a roster index.
	/// </summary>
	private BelvevikTabData[] _commanderTabData;

	// tmp variable used only when switching commanders
	private List<UnitSlot> _mutableArmyList = new List<UnitSlot>();
	/// <summary>
	/// Stats of the saved army, captured in SwitchCommander and NotifySquadUpdateComplete, used as
	/// the baseline that edited-army stats are compared against.
	/// </summary>
	private CommanderStats _originalCommanderStats = new CommanderStats();
	private StrongVsStats _originalStrongStats = new StrongVsStats();
	/// <summary>
	/// Army points of the saved army as reported by the mediator, -1 until a commander is first
	/// loaded; UpdateArmyPoints compares the edited army against it.
	/// </summary>
	private int _oldArmyPoints = -1;

	// Mode of this panel. Switches between which widgets are displayed.
	public enum Mode
	{
		TROOP_GRID,
		TROOP_CAROUSEL,
		RENT_SLOTS,
		COLLECT_LOOT
	}
	private Mode _mode;

	// atlas ref to be passed around to sub widgets
	private UIAtlas _troopSlotAtlas;

	public CommanderArmyPanel()
	{

	}

	// on commander switch
	public delegate void OnCommanderSwitch(int commanderId);
	/// <summary>
	/// Raised by OnTabClick with the chosen commander's id and invoked without a null check, so a
	/// handler must be attached before any tab is clicked.
	/// </summary>
	public OnCommanderSwitch onCommanderSwitch;

	// property
	public bool HasArmyChanged
	{
		// Reads through to the carousel widget, so it is only usable after Awoken has created it.
		get { return _modifySlotWidget.HasArmyChanged; }
	}

	public int CurrentCommanderId { get; protected set; }

	private CommanderData CurrentCommanderData
	{
		// Looked up through the mediator on every access, so it always reflects the current id;
		// callers such as UpdateData check the result for null.
		get { return (_mediator as CommanderArmyPanelMediator).GetCommanderData(CurrentCommanderId); }
	}

	private Mode CurrentPanelMode
	{
		get{ return _mode; }
		// Every assignment, even of the same mode, reapplies visibility and clears the carousel's
		// changed flag.
		set
		{
			_mode = value;
			UpdatePanelMode();
		}
	}

	/// <summary>
	/// TROOP_GRID shows the loot overview and the troop grid together, TROOP_CAROUSEL the slot
	/// editor, RENT_SLOTS the rent widget and COLLECT_LOOT the collect widget; the others are
	/// hidden.
	/// </summary>
	private void UpdatePanelMode()
	{
		_rentSlotWidget.gameObject.SetActive(CurrentPanelMode == Mode.RENT_SLOTS);
		_modifySlotWidget.gameObject.SetActive(CurrentPanelMode == Mode.TROOP_CAROUSEL);
		_modifySlotWidget.SlotHasChanged = false;
		_lootOverview.gameObject.SetActive(CurrentPanelMode == Mode.TROOP_GRID);
		_troopGrid.gameObject.SetActive(CurrentPanelMode == Mode.TROOP_GRID);
		_collectLootWidget.gameObject.SetActive(CurrentPanelMode == Mode.COLLECT_LOOT);
	}

	protected override void Awoken()
	{
		base.Awoken();
		// Each handler is removed before it is added so a repeated Awoken does not register it
		// twice.
		CommandersScreenEvent.OnScreenModeChangedDelegate -= OnScreenModeChanged;
		CommandersScreenEvent.OnScreenModeChangedDelegate += OnScreenModeChanged;

		_backButton.onClick -= OnBackButtonClick;
		_backButton.onClick += OnBackButtonClick;

		// set up commander visuals widget
		_commanderVisuals = _commanderVisualsHolder.InstantiatePrefab<CommanderVisuals>();
		_commanderVisuals.SetVisualsState(CommanderVisuals.CommanderVisualsState.CVS_PICKED);

		// set up commander select widget
		_commanderTabWidget = _commanderSelectHolder.InstantiatePrefab<BelvevikScrollTabsWidget>();
		_commanderTabWidget.TabResourceId = CommanderTabWidget.RES_ID;
		_commanderTabWidget.StartEndPadding 	= 85f;
		_commanderTabWidget.TabPadding 			= 5f;
		_commanderTabWidget.TabHeight 			= 40f;
		_commanderTabWidget.MinTabWidth			= 100f;
		_commanderTabWidget.MaxTabWidth 		= 200f;
		_commanderTabWidget.onTabWidgetClick -= OnTabClick;
		_commanderTabWidget.onTabWidgetClick += OnTabClick;
		_commanderTabWidget.CenterTabs = false;

		// set up commander status widget
		_commanderStatusWidget = _commanderStatusHolder.InstantiatePrefab<CommanderStatus>();
		_commanderStatusWidget.GetRecallButtonListener().onClick -= OnRecallClick;
		_commanderStatusWidget.GetRecallButtonListener().onClick += OnRecallClick;

		_commanderStatusWidget.GetHealButtonListener().onClick -= OnHealClick;
		_commanderStatusWidget.GetHealButtonListener().onClick += OnHealClick;

		_commanderStatusWidget.GetOnPremiumButton().OnClick -= OnHealSpeedupClick;
		_commanderStatusWidget.GetOnPremiumButton().OnClick += OnHealSpeedupClick;

		_commanderStatusWidget.GetOnSilverPremiumButton().OnClick -= OnHealSilverSpeedupClick;
		_commanderStatusWidget.GetOnSilverPremiumButton().OnClick += OnHealSilverSpeedupClick;

		_commanderStatusWidget.onRefreshNeeded -= OnRefreshStatus;
		_commanderStatusWidget.onRefreshNeeded += OnRefreshStatus;

		// set up commander army carousel widget
		_modifySlotWidget = _modifySlotHolder.InstantiatePrefab<ModifySlotWidget>();
		// A value change updates one tentative slot and the stats; dismissal either submits or
		// reverts that slot.
		_modifySlotWidget.OnValueChangedCallback += HandleModifySlotWidgetValueChanged;
		_modifySlotWidget.OnDismissedCallback += HandleModifySlotWidgetDismissedCallBack;

		// set up troop grid
		_troopGrid = _troopGridHolder.InstantiatePrefab<TroopGrid>();
		// Unsubscribed again in OnDestroy.
		_troopGrid.SubscribeTroopSelected(TroopSelected);

		// set up army points bar & army stats panel
		_armyPointsWidget = _armyPointsHolder.InstantiatePrefab<ArmyPoints>();
		_armyPointsWidget.DisableButton();

		// army strength panels
		_strongVsWidget = _strongVsHolder.InstantiatePrefab<StrongVsWidget>();
		_armyStatsInfo = _armyStatsHolder.InstantiatePrefab<StatsInfo>();
		_armyStatsInfo.ShowSize = false;

		// loot slot overview
		_lootOverview = _lootOverviewHolder.InstantiatePrefab<LootSlotOverviewWidget>();
		_lootOverview.UnlockButton.onClick -= RentSlotSelected;
		_lootOverview.UnlockButton.onClick += RentSlotSelected;

		// commander rent slot widget
		_rentSlotWidget = _lootRentHolder.InstantiatePrefab<CommanderRentSlotWidget>();
		_rentSlotWidget.ConfirmButton.onClick -= OnConfirmRentSlotChanges;
		_rentSlotWidget.ConfirmButton.onClick += OnConfirmRentSlotChanges;
		_rentSlotWidget.onRentSlotClick -= OnRentSlotClick;
		_rentSlotWidget.onRentSlotClick += OnRentSlotClick;

		// collect loot widget
		_collectLootWidget = _collectLootHolder.InstantiatePrefab<ForceCollectLootWidget>();
		_collectLootWidget.OpenChestButton.onClick -= OnOpenLootChest;
		_collectLootWidget.OpenChestButton.onClick += OnOpenLootChest;
	}

	/// <summary>
	/// Opens the crafting screen in loot-collection mode, passing the current commander id under
	/// the "commanderId" key.
	/// </summary>
	private void OnOpenLootChest( GameObject go )
	{
		Dictionary<string, object> args = new Dictionary<string, object>();
		args.Add( "commanderId", CurrentCommanderId );
		Crafting.TriggerOpenCraftingScreen(CraftingScene.SceneMode.LootCollection, args);
	}

	/// <summary>
	/// Confirm submits the whole tentative list. Any other action replaces only the edited slot
	/// with a fresh copy of the saved slot, recomputes the stats and returns to the grid. Nothing
	/// happens if the commander data is missing.
	/// </summary>
	private void HandleModifySlotWidgetDismissedCallBack(ModifySlotWidget.Action state, int slotIdx, int unitId, int unitCount)
	{
		if (state == ModifySlotWidget.Action.CONFIRMED)
		{
			SubmitChanges();
		}
		else
		{
			if (CurrentCommanderData != null)
			{
				_mutableArmyList[slotIdx] = new MutableUnitSlot(CurrentCommanderData.Commander.Army.TroopSlots[slotIdx]);

				UpdateStats ();
				CurrentPanelMode = Mode.TROOP_GRID;
			}
		}
	}

	/// <summary>
	/// Only writes when slotIdx falls inside the list; for example slot 3 needs at least 4 entries.
	/// The stats are recomputed either way. The entries are MutableUnitSlot copies made by
	/// ClearMutableArmy.
	/// </summary>
	private void HandleModifySlotWidgetValueChanged(int slotIdx, int unitId, int unitCount)
	{
		if (_mutableArmyList.Count >= slotIdx+1) {
			(_mutableArmyList [slotIdx] as MutableUnitSlot).UnitId = unitId;
			(_mutableArmyList [slotIdx] as MutableUnitSlot).Count = unitCount;
		}
		UpdateStats ();
	}

	/// <summary>
	/// Gives the rent widget the commander's loot slots, the maximum rental hours and the shortest
	/// remaining rental time.
	/// </summary>
	private void RefreshRentSlotData()
	{
		LootSlots lootSlots = CraftingService.GetLootSlots( CurrentCommanderId );
		int maxSlotTime = CraftingService.GetMaxLootSlotRentalHours();
		long minCommanderTimeRemaining = CraftingService.MinRentalSlotTimeRemaining( CurrentCommanderId );
		_rentSlotWidget.SetData( lootSlots, maxSlotTime, minCommanderTimeRemaining );
	}

	/// <summary>
	/// Called by the loot overview's unlock button. Recording the rent-slot screen mode lets
	/// OnScreenModeChanged treat the next ARMY_MANAGEMENT mode as a return to the grid rather than
	/// a fresh entry.
	/// </summary>
	private void RentSlotSelected( GameObject go )
	{
		if ( _mediator != null )
		{
			CurrentPanelMode = Mode.RENT_SLOTS;
			RefreshRentSlotData();

			CommandersScreenEvent.TriggerSetScreenMode( CommandersScreen.ScreenMode.ARMY_MANAGEMENT_RENT_LOOT_SLOTS, true );
		}
	}

	/// <summary>
	/// Rents the clicked slot at its listed RentalCost. The success and error callbacks do the same
	/// refresh and button reset.
	/// </summary>
	private void OnRentSlotClick( int slotIndex )
	{
		LootSlots lootSlots = CraftingService.GetLootSlots( CurrentCommanderId );
		// slotIndex indexes LootSlotList directly, so it must be a valid slot position.
		LootSlot lootSlotInfo = lootSlots.LootSlotList[slotIndex];
		int cost = lootSlotInfo.RentalCost;

		CraftingService.RentSlot( CurrentCommanderId, 
		                          slotIndex, 
		                          cost, 
		                          new CallbackContainer<LootSlots>( 
		                          	(item) => 
		                          	{
		                          		// the panel may have been hidden while the request was pending
		                          		if( gameObject.activeSelf == false ) { return; }

		                          		RefreshRentSlotData();
		                          		_rentSlotWidget.ResetButton();
		                          	}, 
		                          	(error) => 
		                          	{
                          				// Same as above
		                          		if( gameObject.activeSelf == false ) { return; }

		                          		RefreshRentSlotData();
		                          		_rentSlotWidget.ResetButton();
		                          	}
		                          ));
	}

	/// <summary>
	/// Called by the rent widget's confirm button; returns to the grid and redraws every widget for
	/// the current commander.
	/// </summary>
	private void OnConfirmRentSlotChanges( GameObject go )
	{
		if ( _mediator != null )
		{
			CurrentPanelMode = Mode.TROOP_GRID;
			RefreshSelectedCommander( CurrentCommanderData );
		}
	}

	/// <summary>
	/// Opens the carousel for the clicked slot with the mediator's reserves, the saved count of
	/// that slot, the level id and the free army points. Free points are level ArmyPoints minus
	/// ArmyPointsUsed, for example 100 - 70 = 30. The count comes from the saved army, not the
	/// tentative list.
	/// </summary>
	private void TroopSelected(int troopID, int slot)
	{
		if ( _mediator != null )
		{
			CurrentPanelMode = Mode.TROOP_CAROUSEL;
			CommanderData cmdData = CurrentCommanderData;
			_modifySlotWidget.Setup((_mediator as CommanderArmyPanelMediator).GetReservesList(), slot, troopID, cmdData.Commander.Army.TroopSlots[slot].Count,
			                        cmdData.Level.Id,
			                        cmdData.Level.ArmyPoints - cmdData.CommanderStats.ArmyPointsUsed);

			CommandersScreenEvent.TriggerSetScreenMode( CommandersScreen.ScreenMode.ARMY_MANAGEMENT_EDIT_TROOPS, true );
		}
	}

	public void UpdateData()
	{
		CommanderData cmdData = CurrentCommanderData;
		if( cmdData == null || cmdData.Commander == null ) { return; }

		// The loot tier is refreshed on every call, whatever the current mode.
		_collectLootWidget.LootTier = cmdData.LootTier;

		// A LOOT_IDLE commander forces COLLECT_LOOT the first time this runs. The other
		// branches then only refresh the rent or loot timers for the mode being shown.
		if ( cmdData.Commander.State == CommanderState.LOOT_IDLE &&
			 CurrentPanelMode != Mode.COLLECT_LOOT )
		{
			CurrentPanelMode = Mode.COLLECT_LOOT;
		} 
		else if( CurrentPanelMode == Mode.RENT_SLOTS )
		{
			_rentSlotWidget.UpdateTimeRemaining( CraftingService.GetLootSlots( CurrentCommanderId ) );
		}
		else if( CurrentPanelMode == Mode.TROOP_GRID )
		{
			_lootOverview.UpdateTimeRemaining( CraftingService.MinRentalSlotTimeRemaining( CurrentCommanderId ) );
		}
	}

	/// <summary>
	/// The screen-mode event is static, so without this removal it would keep calling into a
	/// destroyed panel.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		if( _troopGrid != null )
		{
			_troopGrid.UnSubscribeTroopSelected(TroopSelected);
		}
		CommandersScreenEvent.OnScreenModeChangedDelegate -= OnScreenModeChanged;
	}

	private void OnHealClick(GameObject go)
	{
		(_mediator as CommanderArmyPanelMediator).HealCommander(CurrentCommanderId);
	}

	private void OnHealSilverSpeedupClick(GameObject go)
	{
		_commanderStatusWidget.GetOnPremiumButton().ActivateSpinner();
		(_mediator as CommanderArmyPanelMediator).SpeedupSilverHealCommander(CurrentCommanderId, _commanderStatusWidget.GetOnSilverPremiumButton().PremiumValue);
	}

	/// <summary>
	/// Both the widget and the mediator are checked before the speedup is requested with the
	/// premium button's value.
	/// </summary>
	private void OnHealSpeedupClick(GameObject go)
	{
        if (_commanderStatusWidget != null && _mediator != null)
        {
            _commanderStatusWidget.GetOnSilverPremiumButton().ActivateSpinner();
            var commanderArmyPanelMediator = _mediator as CommanderArmyPanelMediator;
            if (commanderArmyPanelMediator != null)
            {
                commanderArmyPanelMediator.SpeedupHealCommander(CurrentCommanderId, _commanderStatusWidget.GetOnPremiumButton().PremiumValue);
            }
        }
	}

	private void OnRecallClick(GameObject go)
	{
		(_mediator as CommanderArmyPanelMediator).RecallCommander(CurrentCommanderId);
	}

	/// <summary>
	/// Raised by the status widget's onRefreshNeeded event.
	/// </summary>
	private void OnRefreshStatus(GameObject go)
	{
		if (_mediator != null)
		{
			(_mediator as CommanderArmyPanelMediator).RefreshCommanderStatusData(CurrentCommanderId, false);
		}
	}

	/// <summary>
	/// Remembers the previous screen mode so entering ARMY_MANAGEMENT can tell a return from a
	/// sub-mode apart from a fresh entry. It starts as ROSTER, so the first entry counts as fresh.
	/// </summary>
	private CommandersScreen.ScreenMode _lastScreenMode = CommandersScreen.ScreenMode.ROSTER;
	/// <summary>
	/// Does nothing until both the mediator and the carousel exist. ARMY_MANAGEMENT rebuilds the
	/// tabs in every case and registers events and the service only on a fresh entry. ROSTER stops
	/// periodic updates and unregisters the service.
	/// </summary>
	private void OnScreenModeChanged(CommandersScreen.ScreenMode mode, params object[] args)
	{
		CommanderArmyPanelMediator cmdPanelMediator = _mediator as CommanderArmyPanelMediator;
		if( cmdPanelMediator == null || _modifySlotWidget == null ) { return; }

		if (CommandersScreen.ScreenMode.ARMY_MANAGEMENT == mode)
		{
			if( _lastScreenMode == CommandersScreen.ScreenMode.ARMY_MANAGEMENT_RENT_LOOT_SLOTS ||
			    _lastScreenMode == CommandersScreen.ScreenMode.ARMY_MANAGEMENT_EDIT_TROOPS )
			{
				CurrentPanelMode = Mode.TROOP_GRID;
			}

			else
			{
				// register events
				_mediator.RegisterEvents ();

				// register service
                cmdPanelMediator.RegisterService();
                // Periodic updates are stopped again by CancelPeriodicUpdate when the screen
                // switches to ROSTER.
                UpdateInterval = .1f;

                _modifySlotWidget.SlotHasChanged = false;
			}

			// only refresh when we got a new commander id to show
			if( args != null && args.Length > 0 )
			{
				// args[0] must be a CommanderScreenArgs, because the cast throws for any other
				// type.
				CommanderScreenArgs commanderScreenArgs = (CommanderScreenArgs)args[0];
				SetupCommanderTabs(commanderScreenArgs.commanderIdToShow);
			}
			else
			{
				SetupCommanderTabs();
			}
		}

		else if (CommandersScreen.ScreenMode.ROSTER == mode && _mediator != null)
		{
			CancelPeriodicUpdate ();
			cmdPanelMediator.UnregsiterService ();
		}
		_lastScreenMode = mode;
	}

	private void OpenRosterView( bool recordHistory )
	{
		CommandersScreenEvent.TriggerSetScreenMode(CommandersScreen.ScreenMode.ROSTER, recordHistory);
	}

	private void OnBackButtonClick( GameObject go )
	{
		OpenRosterView(true);
	}

	/// <summary>
	/// Creates the mediator once; later calls keep the existing one.
	/// </summary>
	public void InitWidgetMediator()
	{
		if (null == _mediator)
		{
			_mediator = new CommanderArmyPanelMediator(this);
		}
	}

	public void DestroyWidgetMediator()
	{
		RemoveMediator();
	}

	/// <summary>
	/// {0} is replaced with the commander id to form the localization key for a tab label.
	/// </summary>
	private static readonly string CMDR_LOC_KEY = "commander_name_CMD_{0}";
	private static readonly string CMDR_ADD_LOC_KEY = "commander_states_label_ADD";

	/// <summary>
	/// Tab widgets and DontSwitchCommander read the data back as args[0]. data is null for empty
	/// roster slots.
	/// </summary>
	private object[] CreateCmdDataArr(CommanderData data)
	{
		var arr = new object[1];
		arr[0] = new CommanderTabWidgetData
		{
			commanderData = data,
		};
		return arr;
	}

	/// <summary>
	/// Builds at most 6 tabs, so a roster of 8 gives 6 tabs and a roster of 3 gives 3. A
	/// commanderIdToSelect of 0 means no preference, and tab 0 is selected when no tab matches the
	/// id. Calling OnTabClick directly raises the switch for the selected tab before the mode is
	/// set.
	/// </summary>
	private void SetupCommanderTabs(int commanderIdToSelect = 0)
	{
		// update commander tabs
		var rosterList = (_mediator as CommanderArmyPanelMediator).GetCommanderRoster();
		int rosterCount = Mathf.Min(rosterList.Count, 6);
		_commanderTabData = new BelvevikTabData[rosterCount];

		int finalSelectedIndex = 0;
		for (int ii = 0; ii < rosterCount; ++ii)
		{
			_commanderTabData[ii].id = ii.ToString();

			// Slots that are empty or have a non-positive id get the "add" label and null data.
			if (!rosterList[ii].IsEmpty && rosterList[ii].CommanderId > 0)
			{
				if( commanderIdToSelect == rosterList[ii].CommanderId )
				{
					finalSelectedIndex = ii;
				}

				var cmdData = (_mediator as CommanderArmyPanelMediator).GetCommanderData(rosterList[ii].CommanderId);
				_commanderTabData[ii].args	= CreateCmdDataArr(cmdData);
				_commanderTabData[ii].label = L10NUtils.Localize(string.Format(CMDR_LOC_KEY, rosterList[ii].CommanderId));
			}
			else
			{
				_commanderTabData[ii].args	= CreateCmdDataArr(null);
				_commanderTabData[ii].label = L10NUtils.Localize(CMDR_ADD_LOC_KEY);
			}
		}

		_commanderTabWidget.Init(_commanderTabData, 890f);
		_commanderTabWidget.SelectedIndex = finalSelectedIndex;
		OnTabClick(null, finalSelectedIndex.ToString());

		// update current commander data
		if( commanderIdToSelect == 0 )
		{
			// With no requested id, the mode follows roster slot 0's commander, so the roster must
			// not be empty.
			commanderIdToSelect = rosterList[0].CommanderId;
		}
		CommanderData data = (_mediator as CommanderArmyPanelMediator).GetCommanderData( commanderIdToSelect );

		if ( data != null && data.Commander != null && data.Commander.State == CommanderState.LOOT_IDLE )
		{
			CurrentPanelMode = Mode.COLLECT_LOOT;
		}
		else
		{
			CurrentPanelMode = Mode.TROOP_GRID;
		}
	}

	/// <summary>
	/// rosterSlot.Index must be one of the built tab indices, which are below the 6-tab cap.
	/// </summary>
	public void UpdateCommanderTab( CommanderData data, CommanderRosterSlot rosterSlot )
	{
		_commanderTabData[rosterSlot.Index].args = CreateCmdDataArr(data);
		_commanderTabWidget.UpdateTab(_commanderTabData[rosterSlot.Index], rosterSlot.Index);
	}

	/// <summary>
	/// Before sending, a slot with a unit but a count of 0 is turned into an empty slot; for
	/// example {UnitId 12, Count 0} is sent as {0, 0}.
	/// </summary>
	public void SubmitChanges()
	{
		for (int ii = 0; ii < _mutableArmyList.Count; ++ii)
		{
			if (_mutableArmyList[ii].UnitId > 0 && _mutableArmyList[ii].Count == 0)
			{
				MutableUnitSlot mutableSlot = _mutableArmyList[ii] as MutableUnitSlot;
				if (null != mutableSlot)
					mutableSlot.UnitId = 0;
			}
		}

		CommanderArmyPanelMediator mediator = _mediator as CommanderArmyPanelMediator;
		if (null != mediator)
		{
			mediator.SubmitArmy(CurrentCommanderId, _mutableArmyList);
		}
	}

	/// <summary>
	/// Called when a heal reply arrives; resets the status buttons, requests fresh status data and
	/// redraws the stats.
	/// </summary>
	public void NotifyHealResponseReceived()
	{
		_commanderStatusWidget.ResetButtonStates();
		// request new commander status/internal state data again, because we just made a changes
		(_mediator as CommanderArmyPanelMediator).RefreshCommanderStatusData(CurrentCommanderId, false);

		UpdateStats ();
	}

    /// <summary>
    /// Called after a submit completes. It takes new army points as the baseline, rebuilds the
    /// tentative list from the saved troops and redraws the grid. It then recaptures baseline stats
    /// from that list, so the stats compare against the newly saved army. _oldArmyPoints and the
    /// list must be reset before UpdateStats runs.
    /// </summary>
    public void NotifySquadUpdateComplete()
    {
		CommanderData commanderData = CurrentCommanderData;
		_oldArmyPoints = (_mediator as CommanderArmyPanelMediator).GetArmyPoints(CurrentCommanderId);

		CurrentPanelMode = Mode.TROOP_GRID;
		ClearMutableArmy(commanderData);
		_modifySlotWidget.NotifyNetworkActivityComplete();

		var state = PreprocessCommanderState(commanderData);

		_troopGrid.SetTroopData(commanderData.Commander.Army.TroopSlots, commanderData.GetUnlockedLevels(), state, _troopSlotAtlas);
		commanderData.RecalculateCommanderStats(new ArmyDescriptor(_mutableArmyList));
		_originalCommanderStats = commanderData.CommanderStats;
		_originalStrongStats = (_mediator as CommanderArmyPanelMediator).GetStrongVsStats(_mutableArmyList);
		UpdateStats();
	}

	public void RefreshSelectedCommander(CommanderData commanderData)
	{
		UpdateWidgetData(commanderData);
	}

	public CommanderStatus GetCommanderStatus()
	{
		return _commanderStatusWidget;
	}

	/// <summary>
	/// SetupCommanderTabs also calls this directly with a null GameObject. Empty or locked slots go
	/// to the roster view without recording history. For other slots, the tab index is resolved to
	/// a commander id through the mediator.
	/// </summary>
	private void OnTabClick(GameObject go, string id)
	{
		if (null == _mediator)
		{
			return;
		}

		int tabIndex = Int32.Parse(id);
		var rosterSlot = (_mediator as CommanderArmyPanelMediator).GetRosterSlot(tabIndex);
		if (rosterSlot.IsEmpty || rosterSlot.IsLocked)
		{
			OpenRosterView(false);
			return;
		}
		onCommanderSwitch(rosterSlot.CommanderId);
	}

	public void Reset()
	{
		_modifySlotWidget.SlotHasChanged = false;
	}

	// actual behavior switching from widget logic
	public void SwitchCommander(int commanderId)
	{
		// The id is set first because CurrentCommanderData and the mediator lookups read it.
		// Baselines are captured before the list is copied and the widgets are redrawn.
		// commanderData is used without a null check after the mode choice, so the id must resolve
		// to a commander.
		CurrentCommanderId = commanderId;
		_oldArmyPoints = (_mediator as CommanderArmyPanelMediator).GetArmyPoints(CurrentCommanderId);

		CommanderData commanderData = CurrentCommanderData;

		if ( commanderData != null && commanderData.Commander != null && commanderData.Commander.State == CommanderState.LOOT_IDLE )
		{
			CurrentPanelMode = Mode.COLLECT_LOOT;
		}
		else
		{
			CurrentPanelMode = Mode.TROOP_GRID;
		}

		_originalCommanderStats = commanderData.CommanderStats;
		_originalStrongStats = (_mediator as CommanderArmyPanelMediator).GetStrongVsStats(commanderData.Commander.Army.TroopSlots);

		ClearMutableArmy(commanderData);
		UpdateWidgetData(commanderData);
		_commanderVisuals.RefreshImage();
		_commanderStatusWidget.Reset();
		(_mediator as CommanderArmyPanelMediator).RefreshCommanderStatusData(commanderData.Commander.Id, false);

		// set up loot slot overview
		var state = PreprocessCommanderState(commanderData);
		LootSlots lootSlots = CraftingService.GetLootSlots( CurrentCommanderId );
		_lootOverview.SetData( lootSlots, state, CraftingService.MinRentalSlotTimeRemaining(CurrentCommanderId) );
	}

	/// <summary>
	/// Produces one MutableUnitSlot per saved slot in the same order, so list indices match troop
	/// slot indices, which the carousel callbacks rely on.
	/// </summary>
	private void ClearMutableArmy( CommanderData commanderData )
	{
		// keep a local mutable list for tentative edits
		_mutableArmyList.Clear();
		foreach (UnitSlot unitSlot in commanderData.Commander.Army.TroopSlots)
		{
			_mutableArmyList.Add(new MutableUnitSlot(unitSlot));
		}
	}

	/// <summary>
	/// Moves the tab selection back to the tab whose stored commander has the current id. The
	/// selection is left unchanged when no tab matches.
	/// </summary>
	public void DontSwitchCommander()
	{
		int tabIndex = -1;
		for (int ii = 0; ii < _commanderTabData.Length; ++ii)
		{
			if ((_commanderTabData[ii].args[0] as CommanderTabWidgetData).commanderData != null && (_commanderTabData[ii].args[0] as CommanderTabWidgetData).commanderData.Commander.Id == CurrentCommanderId)
			{
				tabIndex = ii;
				break;
			}
		}
		if (tabIndex >= 0)
		{
			_commanderTabWidget.SelectedIndex = tabIndex;
		}
	}

	/// <summary>
	/// The troop grid and loot widgets show the saved army, while UpdateStats shows the tentative
	/// list against the baselines.
	/// </summary>
	private void UpdateWidgetData( CommanderData commanderData )
	{
		if( commanderData != null )
		{
			_collectLootWidget.LootTier = commanderData.LootTier;
		}

		_commanderVisuals.SetCommanderData(commanderData, 0, null);

		// set up troop slot widgets
		CommanderState state = PreprocessCommanderState(commanderData);
		var troopSlots = commanderData.Commander.Army.TroopSlots;
		_troopGrid.SetTroopData(troopSlots, commanderData.GetUnlockedLevels(), state, _troopSlotAtlas);
		LootSlots lootSlots = CraftingService.GetLootSlots( CurrentCommanderId );
		_lootOverview.SetData( lootSlots, state, CraftingService.MinRentalSlotTimeRemaining(CurrentCommanderId) );
		RefreshRentSlotData();

		// update army points bar
		UpdateStats();
	}

	public void UpdateStats()
	{
		if( _mediator == null ) { return; }

		UpdateArmyPoints();
		UpdateArmyStats();
		UpdateStrongVs();
	}

	/// <summary>
	/// An injured commander in any state except RETURNING shows as INJURED. IsHealing overrides
	/// both, so an injured commander that is healing shows as HEALING, and a RETURNING injured
	/// commander stays RETURNING unless it is healing.
	/// </summary>
	private CommanderState  PreprocessCommanderState(CommanderData commanderData)
	{
		CommanderState state = commanderData.Commander.State;

		// NOTE: when manipulating army, commander cant be in a sent out state as that state prevents manipulating the army
		// so we want to make the widgets show what the commanders state will be when you finally submit your
		// changes to the army that caused the commander to show as injured
		// this will prevent all widgets from doing business as usual
		if (state != CommanderState.RETURNING && commanderData.Commander.IsInjured)
		{
			state = CommanderState.INJURED;
		}


		// immediately change selected commander state to healing
		if (commanderData.Commander.IsHealing)
		{
			state = CommanderState.HEALING;
		}

		return state;
	}

	// show delta bar when creating new team (modify team with carousel)
	// show normal army points bar when showing a tank comp
	private void UpdateArmyPoints()
	{
		CommanderData commanderData = CurrentCommanderData;

		CommanderState state = PreprocessCommanderState(commanderData);
		int maxArmyPoints = (_mediator as CommanderArmyPanelMediator).GetMaxArmyPoints(commanderData.Commander.Id);
		// Injured or healing commanders show the injured bar with the baseline points and
		// InjuredPercentage, and edits are ignored.
		if (state == CommanderState.INJURED || state == CommanderState.HEALING)
		{
			_armyPointsWidget.SetData(ArmyPoints.ArmyPointsState.APS_INJURED, _oldArmyPoints, maxArmyPoints, commanderData.Commander.InjuredPercentage);
		}
		else // uninjured 
		{
			// Example: with a baseline of 40, an edited-list value of 55 and a maximum of 100, the
			// difference is 15, the percentage 0.15 and the state APS_INCREASE. An edited value of
			// 30 gives 10, 0.1 and APS_DECREASE. An equal value gives 0 and APS_NORMAL.
			int deltaArmyPoints = (_mediator as CommanderArmyPanelMediator).GetModifiedArmyPoints(_mutableArmyList);
			int armyPoints = Mathf.Abs(deltaArmyPoints - _oldArmyPoints);
			float percentage = (float)armyPoints / (float)maxArmyPoints;
			ArmyPoints.ArmyPointsState armyState = (deltaArmyPoints > _oldArmyPoints)
				? ArmyPoints.ArmyPointsState.APS_INCREASE
				: (deltaArmyPoints < _oldArmyPoints) ? ArmyPoints.ArmyPointsState.APS_DECREASE : ArmyPoints.ArmyPointsState.APS_NORMAL;

			_armyPointsWidget.SetData(armyState, _oldArmyPoints, maxArmyPoints, percentage, deltaArmyPoints);
		}

	}

	/// <summary>
	/// Recalculates the commander's stats from the tentative list and shows them next to the
	/// baseline captured at the switch or the last submit.
	/// </summary>
	private void UpdateArmyStats()
	{
		CommanderData commanderData = CurrentCommanderData;
		commanderData.RecalculateCommanderStats(new ArmyDescriptor(_mutableArmyList));
		_armyStatsInfo.SetAllArmy(commanderData.CommanderStats, _originalCommanderStats);
	}

	private void UpdateStrongVs()
	{
		// The mediator computes the strong-vs stats for the tentative list together with their
		// deltas from the saved baseline.
		StrongVsStats strongStats = (_mediator as CommanderArmyPanelMediator).GetStrongVsStatsAndDeltas(_mutableArmyList, _originalStrongStats);
		_strongVsWidget.SetStats(strongStats);
	}

	/// <summary>
	/// Must run after Awoken because it uses the instantiated widgets. The troop slot atlas is also
	/// kept for later SetTroopData calls, and the carousel receives the commander atlas as its
	/// TroopAtlas.
	/// </summary>
	public void SetAtlasRefs(UIAtlas commanderAtlas, UIAtlas troopSlotAtlas, UIAtlas lootAtlas)
	{
		// set atlases to people who need em
		_troopSlotAtlas			 		= troopSlotAtlas;
		_modifySlotWidget.TroopAtlas 	= commanderAtlas;
		_commanderVisuals.SetAtlasRefs(commanderAtlas, lootAtlas);
		_troopGrid.SetTroopSlotAtlas(troopSlotAtlas);
		_collectLootWidget.LootAtlas = lootAtlas;
	}
}
