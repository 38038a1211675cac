/*
 * Runs the commander equipment tab. It shows an item grid, the selected commander's equipment
 * slots, and a stats widget for each side whose button equips or removes an item. Awoken builds
 * the child widgets from their holders and wires their events. InitWidgetMediator must then create
 * the mediator that Mediator.UpdateItems depends on. Selecting a commander, grid item or slot
 * updates _currentCommanderId and the slot selection, and Update copies both selections into the
 * stats widgets every frame. Equip and remove requests go to EquipmentService, disable the other
 * side's button while pending, and refresh slots and items on success.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.API;

public class AssignCommanderItemsTab : MediatedUi, IMediatedWidget
{
  [SerializeField] PrefabInstantiator _itemsGridWidgetHolder = null;
  [SerializeField] PrefabInstantiator _commanderSelectWidgetHolder = null;
  [SerializeField] PrefabInstantiator _leftItemsStatsHolder = null;
  [SerializeField] PrefabInstantiator _rightItemStatsHolder = null;
  [SerializeField] PrefabInstantiator _itemsFilterHolder = null;
  [SerializeField] PrefabInstantiator _equipmentSlotsHolder = null;
  [SerializeField] UIEventListener _itemViewButton = null;
  [SerializeField] GameObject _commanderUnavailableGroup = null;
  
  ItemInfoGrid _itemInfoGrid = null;
  CraftFilterWidget _filterWidget = null;
  CommanderItemSelection _commanderSelectWidget = null;
  CommanderEquipmentSlots _commanderEquipmentSlots = null;
  CommanderItemStatsWidget _leftItemsStatsWidget = null;
  CommanderItemStatsWidget _rightItemStatsWidget = null;
  Belvevik.StateManager.API.IUIStateManager _stateManager = null;

  /// <summary>
  /// Starts at -1. Every reader treats any value of zero or below as no commander selected.
  /// </summary>
  int _currentCommanderId = -1;

  /// <summary>
  /// Both keys are shown when an equip swap is refused and when removal is blocked by a full
  /// inventory.
  /// </summary>
  static readonly string INVENTORY_FULL_TITLE = "crafting_cmdr_assign_warning_cannot_remove";
  static readonly string INVENTORY_FULL_DESC = "crafting_cmdr_assign_warning_cannot_remove_detail";

  /// <summary>
  /// Returns -1 when no commander is selected. Otherwise it looks the commander up on every read,
  /// so the per-frame calls in Update always see the current level.
  /// </summary>
  int CurrentCommanderLevel
  {
    get
    {
      if (_currentCommanderId <= 0)
        return -1;

      Belvevik.Kotr.Model.CommanderData data = CommanderService.GetCommander(_currentCommanderId);
      return data.Level.Id;
    }
  }

  /// <summary>
  /// Each subscription below is removed before it is added, which keeps every handler attached at
  /// most once.
  /// </summary>
  protected override void Awoken()
  {
    base.Awoken();
    _stateManager = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager;

    _itemInfoGrid = _itemsGridWidgetHolder.InstantiatePrefab<ItemInfoGrid>();
    _itemInfoGrid.CurrentItemType = ItemInfoGrid.ItemInfoType.Items;
    _itemInfoGrid.Mode = ItemInfoGrid.SelectionMode.Single;
    _itemInfoGrid.OnItemSelected -= OnItemSelected;
    _itemInfoGrid.OnItemSelected += OnItemSelected;
    _itemInfoGrid.UsingButtonGroup = false;
    // With DeselectAll, a filter change clears the grid selection, so the left stats widget
    // empties until a new item is picked.
    _itemInfoGrid.FilterChangeAction = ItemInfoGrid.FilterChangeSelectionAction.DeselectAll;

    _filterWidget = _itemsFilterHolder.InstantiatePrefab<CraftFilterWidget>();
    _filterWidget.SetMode = CraftFilterWidget.ItemSetMode.MINE;
    _filterWidget.onFilterChange -= _itemInfoGrid.OnFilterChangeHandler;
    // The filter widget drives the grid directly; this tab is not in that path.
    _filterWidget.onFilterChange += _itemInfoGrid.OnFilterChangeHandler;

    _commanderSelectWidget = _commanderSelectWidgetHolder.InstantiatePrefab<CommanderItemSelection>();

    _commanderEquipmentSlots = _equipmentSlotsHolder.InstantiatePrefab<CommanderEquipmentSlots>();
    _commanderEquipmentSlots.OnEquipmentSelectedChanged -= OnSelectedEquipmentChanged;
    _commanderEquipmentSlots.OnEquipmentSelectedChanged += OnSelectedEquipmentChanged;

    _itemViewButton.onClick -= OnItemViewButtonClick;
    _itemViewButton.onClick += OnItemViewButtonClick;

    _leftItemsStatsWidget = _leftItemsStatsHolder.InstantiatePrefab<CommanderItemStatsWidget>();
    _leftItemsStatsWidget.ForInventory = true;
    _leftItemsStatsWidget.Button.onClick -= OnEquipItem;
    _leftItemsStatsWidget.Button.onClick += OnEquipItem;

    _rightItemStatsWidget = _rightItemStatsHolder.InstantiatePrefab<CommanderItemStatsWidget>();
    _rightItemStatsWidget.ForInventory = false;
    _rightItemStatsWidget.Button.onClick -= OnRemoveItem;
    _rightItemStatsWidget.Button.onClick += OnRemoveItem;

    _commanderSelectWidget.OnValueChangedCallback -= OnCommanderSelected;
    _commanderSelectWidget.OnValueChangedCallback += OnCommanderSelected;
    _commanderSelectWidget.LevelButton.onClick -= OnCommanderLevelClick;
    _commanderSelectWidget.LevelButton.onClick += OnCommanderLevelClick;
  }

	/// <summary>
	/// A commander with no NextLevel gets a confirm-only max-level alert. Otherwise a PopupWindow
	/// is opened that hosts CommanderNextLevelPopup with the commander data as its argument.
	/// </summary>
	void OnCommanderLevelClick(GameObject go)
  {
    Belvevik.Kotr.Model.CommanderData data = CommanderService.GetCommander(_currentCommanderId);
    if (data != null && data.NextLevel == null)
    {
      Belvevik.Shared.Utility.Utilities.ShowAlert(
        Alert.AlertType.confirmOnly,
        Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_max_level_popup_title"),
        Belvevik.Shared.Utility.Locale.L10NUtils.Localize("commander_max_level_popup_body")
        );
      return;
    }

    Belvevik.StateManager.Client.ControllerData cd = new Belvevik.StateManager.Client.ControllerData();
		
		cd.TypeOfUI = Belvevik.StateManager.Client.UITypes.POPUP;
		cd.Animated = true;
		cd.HasBgCollider = true;
		cd.CloseOnBgClick = true;
		
		GameObject UI = Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager.InstantiateUI("PopupWindow", cd, new object[] { "CommanderNextLevelPopup", data } );
		Belvevik.Kotr.Services.ClientSingleton.Instance.UIStateManager.ShowUI(UI);
  }

  /// <summary>
  /// Finishes network activity on both stats buttons and forces them to normal. This also
  /// re-enables whichever button OnEquipItem or OnRemoveItem disabled.
  /// </summary>
  void ResetNetworkSpinners()
  {
    _leftItemsStatsWidget.Button.GetComponent<UINetworkImageButton>().OnNetworkActivityComplete();
    _leftItemsStatsWidget.Button.GetComponent<UINetworkImageButton>().ForceState(UINetworkImageButton.State.kNormal);
    _rightItemStatsWidget.Button.GetComponent<UINetworkImageButton>().OnNetworkActivityComplete();
    _rightItemStatsWidget.Button.GetComponent<UINetworkImageButton>().ForceState(UINetworkImageButton.State.kNormal);
  }

  System.Collections.IEnumerator ResetNetworkSpinnersNextFrame()
  {
    yield return null;
    ResetNetworkSpinners();
  }

  /// <summary>
  /// Builds the clip path from the slot type, adding a hand variant. For example, a two-handed HAND
  /// item gives "craftingScene/assign_item_hand_two", and any other slot type gives just the
  /// lowercased name.
  /// </summary>
  void PlayItemSound(Belvevik.Kotr.Model.Items.ItemInfo item)
  {
    string bundlePath = "craftingScene/assign_item_" + item.CommanderItemInfo.SlotType.ToString().ToLower();
    if (item.CommanderItemInfo.SlotType == Belvevik.Kotr.Model.Items.SlotType.HAND)
    {
      if (item.CommanderItemInfo.IsTwoHanded)
        bundlePath += "_two";
      else
        bundlePath += "_one";
    }
    Belvevik.Kotr.Services.ClientSingleton.Instance.AudioManager.PlaySoundClip(
      Belvevik.Kotr.Services.ClientSingleton.Instance.AssetBundleManager.LoadAsset(bundlePath, typeof(AudioClip)) as AudioClip
      );
  }

  /// <summary>
  /// CanSwapItem must pass before anything is sent. Otherwise the inventory-full alert is shown and
  /// the pending spinner is cleared.
  /// </summary>
  void OnEquipItem(GameObject go)
  {
    bool canEquip = EquipmentService.CanSwapItem(_leftItemsStatsWidget.Item, _currentCommanderId);
    if (canEquip == false)
    {
      Belvevik.Shared.Utility.Utilities.ShowAlert(
        Alert.AlertType.confirmOnly,
        Belvevik.Shared.Utility.Locale.L10NUtils.Localize(INVENTORY_FULL_TITLE),
        Belvevik.Shared.Utility.Locale.L10NUtils.Localize(INVENTORY_FULL_DESC)
        );

      // The loading spinner was triggered a frame earlier; reset it after
      // showing the popup so the press animation does not stay stuck.
      StartCoroutine(ResetNetworkSpinnersNextFrame());

      return;
    }

    // The remove button is disabled until the server answers. Both callbacks clear it through
    // ResetNetworkSpinners.
    _rightItemStatsWidget.Button.GetComponent<UINetworkImageButton>().ForceState(UINetworkImageButton.State.kDisabled);
    
    EquipmentService.EquipItem(_currentCommanderId, _commanderEquipmentSlots.SelectedSlotId, _leftItemsStatsWidget.Item.ItemId, _leftItemsStatsWidget.Item.Level, 
      new Belvevik.Kotr.Utility.CallbackContainer<int>(delegate(int item)
    {
      RefreshEquipmentSlots();
      Mediator.UpdateItems();
      ResetNetworkSpinners();
      // The sound uses whatever item the left widget holds once the refresh and update have run.
      PlayItemSound(_leftItemsStatsWidget.Item);
    }, 
      delegate(Belvevik.Server.Api.GSError error)
    {
      ResetNetworkSpinners();
    }));
  }

  /// <summary>
  /// Removal is refused up front when the item inventory is full, because the unequipped item would
  /// have nowhere to go.
  /// </summary>
  void OnRemoveItem(GameObject go)
  {
    // Assigning an item to a commander never increases the inventory size.
    // The only way to increase the size is to buy an extension, which is not
    // possible here.
    if (CraftingService.IsItemInventoryFull())
    {
      Belvevik.Shared.Utility.Utilities.ShowAlert(
        Alert.AlertType.confirmOnly,
        Belvevik.Shared.Utility.Locale.L10NUtils.Localize(INVENTORY_FULL_TITLE),
        Belvevik.Shared.Utility.Locale.L10NUtils.Localize(INVENTORY_FULL_DESC)
        );

      // The loading spinner is still shown as pressed, so its state is
      // forced back to normal a frame later.
      StartCoroutine(ResetNetworkSpinnersNextFrame());

      return;
    }

    // The equip button is disabled while the unequip request is pending.
    _leftItemsStatsWidget.Button.GetComponent<UINetworkImageButton>().ForceState(UINetworkImageButton.State.kDisabled);

    EquipmentService.UnEquipItem(_currentCommanderId, _commanderEquipmentSlots.SelectedSlotId, 
      new Belvevik.Kotr.Utility.CallbackContainer<int>(delegate(int item)
    {
      // The sound is played before RefreshEquipmentSlots hands new equipment data to the slots, so
      // it uses the first item selected when the request was made.
      PlayItemSound(_commanderEquipmentSlots.SelectedItems[0]);
      RefreshEquipmentSlots();
      Mediator.UpdateItems();
      ResetNetworkSpinners();
    }, 
      delegate(Belvevik.Server.Api.GSError error)
    {
      ResetNetworkSpinners();
    }));
  }

  /// <summary>
  /// With an empty roster the id becomes 0, so UpdateCommanderState returns early and the selector
  /// is set up with no valid commander.
  /// </summary>
  public void SelectFirstAvailableCommander()
  {
    List<Belvevik.Kotr.Model.CommanderData> commanders = CommanderService.GetAllRosteredCommanderData();
    
    _currentCommanderId = commanders.Count > 0 ? commanders[0].Id : 0; // we select the first avail commander
    UpdateCommanderState();
    _commanderSelectWidget.Setup(commanders, _currentCommanderId);
  }

  /// <summary>
  /// Unlike OnCommanderSelected, this does not call RefreshEquipmentSlots or ask the mediator for
  /// items.
  /// </summary>
  public void SelectCommander(int commanderId)
  {
    List<Belvevik.Kotr.Model.CommanderData> commanders = CommanderService.GetAllRosteredCommanderData();

    _currentCommanderId = commanderId;
    UpdateCommanderState();
    _commanderSelectWidget.Setup(commanders, _currentCommanderId);
  }
  
  public void SelectGridItem(Belvevik.Kotr.Model.Items.ItemInfo item)
  {
    _itemInfoGrid.ForceSelectItem(item);
  }

  /// <summary>
  /// A commander can be edited only when its state is IDLE or LOOT_IDLE and it is neither healing
  /// nor injured. An IDLE but injured commander shows the unavailable group, hides the right stats
  /// widget and blocks editing on both sides.
  /// </summary>
  public void UpdateCommanderState()
  {
    if (_currentCommanderId <= 0)
      return;
    
    Belvevik.Kotr.Model.CommanderData data = CommanderService.GetCommander(_currentCommanderId);
    bool isAvail = (data.Commander.State == Belvevik.Kotr.Model.CommanderState.IDLE
      || data.Commander.State == Belvevik.Kotr.Model.CommanderState.LOOT_IDLE)
      && data.Commander.IsHealing == false 
      && data.Commander.IsInjured == false;
    _commanderUnavailableGroup.SetActive(!isAvail);
    _rightItemStatsWidget.gameObject.SetActive(isAvail);

    _leftItemsStatsWidget.CanEditCommander = isAvail;
    _rightItemStatsWidget.CanEditCommander = isAvail;

    _commanderSelectWidget.UpdateCommanderLevel(data.Level.Id);
  }

  /// <summary>
  /// The id is stored first because the item update, slot refresh and availability check all read
  /// it.
  /// </summary>
  void OnCommanderSelected(int commanderId)
  {
    _currentCommanderId = commanderId;
    Mediator.UpdateItems();
    RefreshEquipmentSlots();
    UpdateCommanderState();
  }

  void RefreshEquipmentSlots()
  {
    Belvevik.Kotr.Model.CommanderData data = CommanderService.GetCommander(_currentCommanderId);
    _commanderEquipmentSlots.SetData(data.CommanderEquipment);
    _commanderSelectWidget.SetCommanderData(data);
  }
  
  void OnItemViewButtonClick(GameObject go)
  {
    // Assumes a "CraftingScreen" entry is on the UI stack and switches that screen to its items
    // view.
    GameObject ui = _stateManager.GetFromStack("CraftingScreen");
    CraftingScreen craftScreen = ui.GetComponent<CraftingScreen>();
    craftScreen.OpenItems();
  }

  /// <summary>
  /// Returns null before InitWidgetMediator runs or once no mediator is set. Otherwise it casts the
  /// base _mediator.
  /// </summary>
  AssignCommanderItemsTabMediator Mediator { get { return _mediator != null ? (AssignCommanderItemsTabMediator)_mediator : null; } }

  public void SetInventoryDetails(Belvevik.Kotr.Model.Items.ItemInventory inventory)
  {
    _itemInfoGrid.SetInventoryDetails(
      inventory.InventorySize, 
      inventory.EmptySlotCount, 
      inventory.NumExtensions, 
      inventory.ExtensionsAvailable, 
      inventory.NextExtensionCost,
      inventory.NextExtensionAdditionalSlots
      );
  }

  public void SetItemInfoGrid(List<Belvevik.Kotr.Model.Items.ItemInfo> data)
  {
    _itemInfoGrid.SetData(data, false);
  }

  /// <summary>
  /// The null check lets this run safely before a mediator exists.
  /// </summary>
  public void ResetPanelState()
  {
    if (Mediator != null)
      Mediator.UpdateItems();
  }

  /// <summary>
  /// A manual slot change to a slot type that differs from the grid's selected item clears the grid
  /// selection, so the two sides never compare items for different slots. Automatic changes keep
  /// the grid selection.
  /// </summary>
  void OnSelectedEquipmentChanged(Belvevik.Kotr.Model.Items.ItemInfo item, bool selected, Belvevik.Kotr.Model.Items.SlotType type, bool wasSelectionAutoChanged)
  {
    if (wasSelectionAutoChanged == false
      && _itemInfoGrid.SelectedItemInfo != null
      && type != _itemInfoGrid.SelectedItemInfoSlotType)
    {
      _itemInfoGrid.UnselectAll();
    }

    _rightItemStatsWidget.SetData(selected, type, item, CurrentCommanderLevel);
  }

  /// <summary>
  /// Only single selection mode is handled, which is the mode Awoken sets.
  /// </summary>
  void OnItemSelected(Belvevik.Kotr.Model.Items.ItemInfo item, int numberItemsSelected)
  {
    if (_itemInfoGrid.Mode == ItemInfoGrid.SelectionMode.Single)
    {
      Belvevik.Kotr.Events.Crafting.TriggerOnChangeItem(null);

      Belvevik.Kotr.Model.Items.SlotType type = Belvevik.Kotr.Model.Items.SlotType.NONE;
      if (item != null && item.CommanderItemInfo != null)
      {
        type = item.CommanderItemInfo.SlotType;

        // The slot selection moves to the item's type when no slot is selected, when the type
        // differs, when the item is two-handed, or when the item is a HAND item and a hand slot is
        // empty. A one-handed HAND item picked while a HAND slot is selected and no hand slot is
        // empty keeps the current slot, so equipping swaps into it.
        if (_commanderEquipmentSlots.SelectedSlotId == -1 ||
          _commanderEquipmentSlots.SelectedSlotType != type ||
          item.CommanderItemInfo.IsTwoHanded ||
          (type == Belvevik.Kotr.Model.Items.SlotType.HAND && _commanderEquipmentSlots.HasEmptyHandSlot))
        {
          _commanderEquipmentSlots.ForceSelectSlot(type, item.CommanderItemInfo.IsTwoHanded);
        }
      }

      _leftItemsStatsWidget.SetData(numberItemsSelected > 0, type, item, CurrentCommanderLevel);
    }
  }
  
  /// <summary>
  /// Pushes both selections and the commander level into the stats widgets every frame. This
  /// overrides any earlier SetData call from the selection handlers.
  /// </summary>
  void Update()
  {
    _rightItemStatsWidget.SetData(_commanderEquipmentSlots.SelectedItems.Count > 0, _commanderEquipmentSlots.SelectedSlotType, _commanderEquipmentSlots.SelectedItems, CurrentCommanderLevel);
    _leftItemsStatsWidget.SetData(_itemInfoGrid.SelectedItemInfo != null, _itemInfoGrid.SelectedItemInfoSlotType, _itemInfoGrid.SelectedItemInfo, CurrentCommanderLevel);
    _commanderSelectWidget.SelectedItems(_commanderEquipmentSlots.SelectedItems);
  }

  /// <summary>
  /// UpdateInterval is set to 1.0, and the first item update is requested right away.
  /// </summary>
  public void InitWidgetMediator() 
  {
    _mediator = new AssignCommanderItemsTabMediator(this);
    UpdateInterval = 1.0f;
    ResetPanelState();
  }

  public void DestroyWidgetMediator() 
  {
    RemoveMediator();
  }
}
