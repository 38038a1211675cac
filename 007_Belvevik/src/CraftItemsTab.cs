/*
 * Runs the items tab of the crafting screen, which has two modes. In normal mode the grid selects
 * one item and the info widget shows it. In sell mode grid picks move into a sell widget for sale.
 * Awoken builds the four child widgets and wires their events, and a CraftItemsTabMediator created
 * in InitWidgetMediator feeds in the inventory and item lists. Entering sell mode pushes
 * MARKET_SCREEN and ITEMS_SCREEN history states, so the back button first leaves sell mode and
 * then closes the screen.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Model.Items;
using Belvevik.Server.Api;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using System.Linq;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.UI;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.Utility.Locale;
using System.Collections;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Events;
using Belvevik.StateManager.Client.Events;
using Belvevik.Shared.Utility;

public class CraftItemsTab : MediatedUi, IMediatedWidget
{
    [SerializeField]
    private PrefabInstantiator _itemsGridWidgetHolder = null;
    [SerializeField]
    private PrefabInstantiator _itemsSellWidgetHolder = null;
    [SerializeField]
    private PrefabInstantiator _itemsInfoHolder = null;
    [SerializeField]
    private PrefabInstantiator _itemsFilterHolder = null;

    private ItemInfoGrid _itemInfoGrid = null;
    private CraftingSellWidget _itemSellWidget = null;
    private ItemInfoWidget _itemInfoWidget = null;
    private CraftFilterWidget _filterWidget = null;

    /// <summary>
    /// Write-only; the mediator sets this on each periodic update, and the sell widget uses it for
    /// its ExceedsCapacity check.
    /// </summary>
    public int RemainingSilverCapacity
    {
        set 
        {
            _itemSellWidget.RemainingSilverCapacity = value;
        }
    }

    /// <summary>
    /// True while the sell widget is shown and the grid is in Sell mode; ChangeState and
    /// ResetPanelState keep the two in step.
    /// </summary>
    private bool _sellState = false;
    /// <summary>
    /// Set after a successful slot purchase and consumed by the next SetItemInfoGrid call, so only
    /// one refresh highlights the last row.
    /// </summary>
    private bool _highlightLastRow = false;
    private IUIStateManager _stateManager = null;

    /// <summary>
    /// Held until the next OnEnable, because the selection coroutine can only start while the
    /// object is active.
    /// </summary>
    ItemInfo _itemToSelectOnEnable = null;

    protected override void Awoken()
    {
        base.Awoken();

        _stateManager = ClientSingleton.Instance.UIStateManager;
        // Removing before adding avoids a double subscription to this static event; OnDestroy
        // removes it again so a destroyed tab is never called.
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate -= OnScreenStateChanged;
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate += OnScreenStateChanged;

        _itemInfoGrid = _itemsGridWidgetHolder.InstantiatePrefab<ItemInfoGrid>();
        _itemInfoGrid.CurrentItemType = ItemInfoGrid.ItemInfoType.Items;
        _itemInfoGrid.Mode = ItemInfoGrid.SelectionMode.Single;
        _itemInfoGrid.FilterChangeAction = ItemInfoGrid.FilterChangeSelectionAction.SelectFirstAvailable;
        _itemInfoGrid.OnBuySlotsPressedCallback -= BuySlots;
        _itemInfoGrid.OnBuySlotsPressedCallback += BuySlots;
        _itemInfoGrid.OnItemSelected -= OnItemSelected;
        _itemInfoGrid.OnItemSelected += OnItemSelected;
        _itemInfoGrid.PlusButton.onClick -= OnPlusStateChange;
        _itemInfoGrid.PlusButton.onClick += OnPlusStateChange;
        _itemInfoGrid.SellButton.onClick -= OnSellStateChange;
        _itemInfoGrid.SellButton.onClick += OnSellStateChange;

        _itemSellWidget = _itemsSellWidgetHolder.InstantiatePrefab<CraftingSellWidget>();
        _itemSellWidget.Init(CraftingSellWidget.Mode.Items);
        _itemSellWidget.SellButton.onClick -= OnSellItemClick;
        _itemSellWidget.SellButton.onClick += OnSellItemClick;
        _itemSellWidget.CancelButton.onClick -= OnCancelSellItemClick;
        _itemSellWidget.CancelButton.onClick += OnCancelSellItemClick;
        _itemSellWidget.RegisterCraftingSellRowClicked(OnCraftingSellRowClicked);

        _itemInfoWidget = _itemsInfoHolder.InstantiatePrefab<ItemInfoWidget>();
        _itemInfoWidget.Init(ItemInfoWidget.ItemType.Commander);
        _itemInfoWidget.AssignButton.onClick -= OnAssignCommanderButtonClick;
        _itemInfoWidget.AssignButton.onClick += OnAssignCommanderButtonClick;

        _filterWidget = _itemsFilterHolder.InstantiatePrefab<CraftFilterWidget>();
        _filterWidget.SetMode = CraftFilterWidget.ItemSetMode.MINE;
        // Filter changes go straight to the grid, which then selects the first available item.
        _filterWidget.onFilterChange -= _itemInfoGrid.OnFilterChangeHandler;
        _filterWidget.onFilterChange += _itemInfoGrid.OnFilterChangeHandler;
    }

    protected override void OnDestroy()
    {
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate -= OnScreenStateChanged;
        base.OnDestroy();
    }

    void OnScreenStateChanged(string resourceId, bool added, HistoryState oldState, HistoryState newState, int stateSizeRemaining)
    {
        // Reacts only to removed states of the crafting screen while this tab is active. Trace:
        // entering sell pushes MARKET then ITEMS; the first back pops ITEMS and leaves sell mode,
        // and the second pops MARKET and pops the screen as well.
        if (gameObject.activeSelf == true && added == false && resourceId.Equals(CraftingScreen.RES_ID) && newState.IsValid())
        {
            if (oldState.id == CraftingScreen.ITEMS_SCREEN)
            {
                // user pressed back from items sell state
                ChangeState(false);
            }
            else if (oldState.id == CraftingScreen.MARKET_SCREEN)
            {
                // user pressed back from market prior to going into items - close screen
                _stateManager.PopTopmostScreenState();
            }
        }
    }

    private void OnEnable()
    {
        // if item is specified, force-select on screen
        if (_itemToSelectOnEnable != null)
        {
            StartCoroutine(ForceSelectItemImpl(_itemToSelectOnEnable));
        }

        // Cleared whether or not it was used, so a forced selection happens at most once.
        _itemToSelectOnEnable = null;
    }
    public void ForceSelectItem(ItemInfo item)
    {
        _itemToSelectOnEnable = item;
    }
    IEnumerator ForceSelectItemImpl(ItemInfo item)
    {
        yield return new WaitForSeconds(0.05f);     // the mediator thinks items on screen and filter are changing, ignore it
        // The filter is widened to ALL first so that a filter does not hide the item before the
        // grid selects it.
        _filterWidget.SetListFilter(CraftFilterWidget.ListType.ALL);
        _itemInfoGrid.ForceSelectItem(item);
    }

    void OnAssignCommanderButtonClick(GameObject go)
    {
        // Does nothing silently unless an item is selected and a CraftingScreen is on the state
        // stack.
        if (_itemInfoGrid == null || _itemInfoGrid.SelectedItemInfo == null)
        {
            return;
        }

        GameObject uiScreenObject = _stateManager.GetFromStack("CraftingScreen");
        if (uiScreenObject == null)
        {
            return;
        }

        CraftingScreen ui = uiScreenObject.GetComponent<CraftingScreen>();
        if (ui == null)
        {
            return;
        }
        
        ui.OpenAssignItems(_itemInfoGrid.SelectedItemInfo);
    }

	public void UpdateCommanderRosteredState(bool rosterEmpty) {
		_itemInfoWidget.CommandersAvailable = !rosterEmpty;
	}

    CraftItemsTabMediator Mediator
    {
        // Casts the base mediator; null while no mediator is set, so callers check before using
        // it.
        get { return _mediator != null ? (CraftItemsTabMediator)_mediator : null; }
    }

    public void SetInventoryDetails(ItemInventory inventory)
    {
        _itemInfoGrid.SetInventoryDetails(inventory.InventorySize, inventory.EmptySlotCount,
            inventory.NumExtensions, inventory.ExtensionsAvailable,
            inventory.NextExtensionCost, inventory.NextExtensionAdditionalSlots);
    }

    public void SetItemInfoGrid(List<ItemInfo> data)
    {
        // The flag is reset right after use, so later refreshes do not highlight the last row.
        _itemInfoGrid.SetData(data, _highlightLastRow);
        _highlightLastRow = false;
    }

    public void Init()
    {
        ResetPanelState();
    }
    void Update()
    {
        // Runs every frame, so an empty grid never leaves a stale item in the info widget or in
        // listeners of Crafting.TriggerOnChangeItem.
        if (_itemInfoGrid.HasAnyData == false)
        {
            _itemInfoWidget.SetData(null);
            Crafting.TriggerOnChangeItem(null);
        }
    }
    /// <summary>
    /// Returns the grid to normal single selection. Passing false leaves the sell widget visible so
    /// a sale animation can finish; OnSellAnimCompleted swaps the widgets afterwards.
    /// </summary>
    public void ResetPanelState(bool disableSellWidget = true)
    {
        _itemInfoGrid.Mode = ItemInfoGrid.SelectionMode.Single;
        _itemInfoGrid.ResetPremiumButton();
        _itemSellWidget.Clear();
        if (disableSellWidget)
        {
            _itemSellWidget.gameObject.SetActive(false);
            _itemInfoWidget.gameObject.SetActive(true);
        }
        _sellState = false;
        _itemInfoGrid.ForceSellOn(_sellState);
        // Skipped before InitWidgetMediator, when the grid is reloaded later.
        if (Mediator != null)
        {
            Mediator.UpdateItems();
        }
    }

    void OnSellAnimCompleted(MonoBehaviour comp)
    {
        _itemSellWidget.gameObject.SetActive(false);
        _itemInfoWidget.gameObject.SetActive(true);
    }

    void OnCraftingSellRowClicked(ItemInfo item)
    {
        // Undoes a sell-mode pick by moving the item from the sale list back into the grid.
        _itemInfoGrid.AddItemInfo(item);
        _itemSellWidget.Remove(item);
    }

    void OnSellItemClick(GameObject go)
    {
		// Over capacity, the player must confirm; cancelling only re-enables the sell button and
		// keeps the sale list.
		if (_itemSellWidget.ExceedsCapacity) {
			Utilities.ShowAlert(
			   Alert.AlertType.continueOrCancel, L10NUtils.Localize("market_warning_title"),
			   L10NUtils.Localize("market_warning"), delegate (Alert.Action action)
			   {
				   if (action == Alert.Action.confirmed)
				   {
					   SellItems();
				   }
				   else
				   {
					   _itemSellWidget.ResetSellButton();
				   }
			   });
		} else {
			SellItems();
		}

    }

    void SellItems()
    {
        CraftingService.SellInventoryItems(_itemSellWidget.GetItemsForSale(), new CallbackContainer<bool>(
            delegate (bool item)
            {
                // Read before ResetPanelState, which clears the sell widget and so its total.
                int sellValue = _itemSellWidget.TotalSilverCost;
                ResetPanelState(false);
                _itemSellWidget.PlaySellAnim(sellValue, OnSellAnimCompleted);
            },
            delegate (GSError error)
            {
                // On failure the sale list is emptied and the grid reloaded from the service,
                // while the tab stays in sell mode.
                _itemSellWidget.Clear();
                _itemSellWidget.ResetSellButton();
                if (Mediator != null)
                {
                    Mediator.UpdateItems();
                }
            }
        ));
    }

    void OnCancelSellItemClick(GameObject go)
    {
        ChangeState(false);
        // Pops the topmost history state, which after OnSellStateChange is ITEMS_SCREEN.
        _stateManager.PopTopmostScreenState();
    }

    private void BuySlots(PremiumButton button)
    {
        CraftingService.ExtendInventory(ItemType.ITEM, new CallbackContainer<ItemType>(
            delegate (ItemType item)
            {
                // The reset reloads the grid through the mediator, and this flag makes that reload
                // highlight the newly added row.
                _highlightLastRow = true;
                ResetPanelState(true);

            },
            delegate (GSError error)
            {
                // Failure also resets the panel, restoring the premium button and hiding the sell
                // widget.
                ResetPanelState(true);
            }
        ));
    }

    private void OnItemSelected(ItemInfo item, int numberItemsSelected)
    {
        if (_itemInfoGrid.Mode == ItemInfoGrid.SelectionMode.Single)
        {
            // Refreshes commander availability and silver room before the info widget shows the
            // item.
            Mediator.PeriodicUpdate();

            // Zero selected means the item was deselected, so listeners and the info widget get
            // null.
            if (numberItemsSelected == 0)
            {
                Crafting.TriggerOnChangeItem(null);
                _itemInfoWidget.SetData(null);
            }
            else
            {
                Crafting.TriggerOnChangeItem(item);
                _itemInfoWidget.SetData(item);
            }
        }
        else if (_itemInfoGrid.Mode == ItemInfoGrid.SelectionMode.Sell)
        {
            // In sell mode a pick moves the item out of the grid into the sale list.
            _itemSellWidget.Add(item);
            _itemInfoGrid.RemoveItemInfo(item);
        }
    }

    #region IMediatedWidget Implementation

    public void InitWidgetMediator()
    {
        _mediator = new CraftItemsTabMediator(this);
        UpdateInterval = 1f;
        // Runs after the mediator exists, so the panel reset can reload the grid.
        ResetPanelState();
    }

    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    #endregion //IMediatedWidget Implementation

    void ChangeState(bool targetState)
    {
        // Order: swap widgets, reload the grid, then set the mode; the sale list is kept on entry
        // and cleared on exit.
        _sellState = targetState;

        _itemSellWidget.gameObject.SetActive(_sellState);
        _itemInfoWidget.gameObject.SetActive(!_sellState);
        
        Mediator.UpdateItems();
        _itemInfoGrid.Mode = _sellState ? ItemInfoGrid.SelectionMode.Sell : ItemInfoGrid.SelectionMode.Single;
        if (!_sellState)
        {
            _itemSellWidget.Clear();
        }
        _itemInfoGrid.ForceSellOn(_sellState);

        if (_sellState)
        {
            // Entering sell mode drops the current selection from listeners and the info panel.
            Crafting.TriggerOnChangeItem(null);
            _itemInfoWidget.SetData(null);
        }
    }

    void OnPlusStateChange(GameObject go)
    {
        ChangeState(false);
    }

    void OnSellStateChange(GameObject go)
    {
        // A running sale animation is cancelled so it cannot swap widgets after the mode changes.
        if (_itemSellWidget.IsSellAnimPlaying)
        {
            _itemSellWidget.CancelSellAnim();
        }

        // History states are pushed only on entry, so that the back button can undo the mode.
        if (!_sellState)
        {
            _stateManager.PushTopmostScreenState(new HistoryState(CraftingScreen.MARKET_SCREEN));
            _stateManager.PushTopmostScreenState(new HistoryState(CraftingScreen.ITEMS_SCREEN));
        }

        ChangeState(!_sellState);
    }
}
