using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;

/// <summary>
/// Main widget for the Materials Tab inside Crafting Screen
/// </summary>
public class CraftMaterialsTab : MediatedUi, Belvevik.Shared.UI.API.IMediatedWidget 
{
    public static readonly string RES_ID = "CraftMaterialsTab";

    // Prefab to hold the Item info grid that holds the materials inventory for this commander
    [SerializeField] private PrefabInstantiator _materialRefiningPanelInstantiator;
    // Prefab to hold the Crafting sell widget that acts as the holding area for the items that are about to be sold
    [SerializeField] private PrefabInstantiator _materialSellWidgetHolder;
    // Prefab to hold the widget that displays the refining status of a refinable craft item
    [SerializeField] private PrefabInstantiator _materialRefineStatusWidgetHolder;

    // Whether or not the sell widget is highlighted for selling
    private bool _sellState;

    // Item Info grid
    private ItemInfoGrid _materialRefiningPanel;
    // Silver market for selling craft components under MATERIALS type
    private CraftingSellWidget _sellWidget;
    // Widget to track the status of the refining
    private RefineMaterialStatusWidget _refineStatusWidget;

    // Used for handling UI transitions between screens
    private IUIStateManager _stateManager;

    /// <summary>
    /// Sets the remaining silver capacity to the input param
    /// </summary>
    public int RemainingSilverCapacity
    {
        // Assumes Awake has already created the sell widget; it is null before that.
        set { _sellWidget.RemainingSilverCapacity = value; }
    }

    /// <summary>
    /// Called when the panel is disabled
    /// </summary>
    private void OnDisable()
    {
        // Resetting also hides the sell widget and asks the mediator to reload materials.
        ResetPanelState();
        // Turn off selling mode in material list
        _materialRefiningPanel.ForceSellOn(false);
        _sellState = false;
    }

    /// <summary>
    /// Called when awoken
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Cache the UI State manager
        _stateManager = ClientSingleton.Instance.UIStateManager;

        // Remove previous UI history event listener params if any and register again
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate -= OnScreenStateChanged;
        // Removing before adding keeps a single subscription if Awake runs more than once.
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate += OnScreenStateChanged;

        // Instantiate material panel
        _materialRefiningPanel = _materialRefiningPanelInstantiator.InstantiatePrefab<ItemInfoGrid>();

        // Trigger UI point events for the squad background and toy camera
        Crafting.TriggerOnScreenUIPoints(_materialRefiningPanel.GetCamScreenCenterGO(),
            _materialRefiningPanel.GetCamScreenEdgeGO());

        // Set the screen to material mode
        _materialRefiningPanel.CurrentItemType = ItemInfoGrid.ItemInfoType.Materials;

        // RemoveOnBuySlotsPressedCallback then Add
        _materialRefiningPanel.OnBuySlotsPressedCallback -= BuySlots;
        // The same remove-then-add pattern on each callback below avoids double handlers and
        // double purchases.
        _materialRefiningPanel.OnBuySlotsPressedCallback += BuySlots;

        // RemoveOnClick then Add for all the buttons and callbacks
        _materialRefiningPanel.PlusButton.onClick -= OnPlusStateChange;
        _materialRefiningPanel.PlusButton.onClick += OnPlusStateChange;

        _materialRefiningPanel.SellButton.onClick -= OnSellStateChange;
        _materialRefiningPanel.SellButton.onClick += OnSellStateChange;

        // This one is added without a prior removal, so a second Awake would register it twice.
        _materialRefiningPanel.OnItemSelected += OnMaterialSelected;

        // Set revert to blank for the on filter change setting
        _materialRefiningPanel.FilterChangeAction = ItemInfoGrid.FilterChangeSelectionAction.None;

        // Instantiate sell widget
        _sellWidget = _materialSellWidgetHolder.InstantiatePrefab<CraftingSellWidget>();

        // Initialize the sell widget to work in materials mode, track sell button click and cancel clicks
        _sellWidget.Init(CraftingSellWidget.Mode.Materials);
        _sellWidget.SellButton.onClick -= OnSellMaterialClick;
        _sellWidget.SellButton.onClick += OnSellMaterialClick;
        _sellWidget.CancelButton.onClick -= OnCancelSellMaterialClick;
        _sellWidget.CancelButton.onClick += OnCancelSellMaterialClick;
        _sellWidget.RegisterCraftingSellRowClicked(OnCraftingSellRowClicked);

        // Instantiate the refinestatuswidget and track the events associated with it
        _refineStatusWidget = _materialRefineStatusWidgetHolder.InstantiatePrefab<RefineMaterialStatusWidget>();
        _refineStatusWidget.RefineButton.onClick -= OnRefineClick;
        _refineStatusWidget.RefineButton.onClick += OnRefineClick;

        // Set requirement text for refining
        _refineStatusWidget.SetRequirementInfo(L10NUtils.Localize(SettlementService.GetRaceId() + "_" +
                                                                  Utilities.DISTRICT_CIVIC + "_" +
                                                                  Utilities.BLACKSMITH_UPGRADE_ID),
            Utilities.DISTRICT_CIVIC, Utilities.BLACKSMITH_UPGRADE_ID);
    }

    /// <summary>
    /// Called when destroyed, unsubscribe UI state manager event
    /// </summary>
    protected override void OnDestroy()
    {
        // Remove UI history event listener params
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate -= OnScreenStateChanged;
        base.OnDestroy();
    }

    /// <summary>
    /// State change handler for the screen
    /// </summary>
    /// <param name="resourceId"></param>
    /// <param name="added"></param>
    /// <param name="oldState"></param>
    /// <param name="newState"></param>
    /// <param name="stateSizeRemaining"></param>
    private void OnScreenStateChanged(string resourceId, bool added, HistoryState oldState, HistoryState newState,
        int stateSizeRemaining)
    {
        // Reacts only to pops of the crafting screen's history while this tab is active.
        if (gameObject.activeSelf && !added && resourceId.Equals(CraftingScreen.RES_ID) && newState.IsValid())
        {
            // State 1 is the upper of the two states pushed on entering sell mode; popping it
            // returns to refine mode.
            if (oldState.id == 1)
            {
                ChangeState(false);
            }
            else if (oldState.id == 0)
            {
                // We are popping a history state; This will cause OnScreenStateChange to be called again
                // with oldState=NPD and newState=CraftingItemsMaterialsTab. This will process that case.
                _stateManager.PopTopmostScreenState();
            }
        }
    }

    /// <summary>
    /// Revert the panel to initial state
    /// </summary>
    public void ResetPanelState(bool disableSellWidget = true)
    {
        // Trigger UI point events for the squad background and toy camera
        Crafting.TriggerOnScreenUIPoints(_materialRefiningPanel.GetCamScreenCenterGO(),
            _materialRefiningPanel.GetCamScreenEdgeGO());

        // Set the mode to refine
        _materialRefiningPanel.Mode = ItemInfoGrid.SelectionMode.Refine;

        // Reset the premium button
        _materialRefiningPanel.ResetPremiumButton();

        // Clear the sell widget
        _sellWidget.Clear();

        // Deactivate only when sell button has been pressed
        if (disableSellWidget)
        {
            // Passing false keeps the widget visible so the sell animation can play after a sale.
            _sellWidget.gameObject.SetActive(false);
        }

        // Activate the refining status widget and its elements
        _refineStatusWidget.gameObject.SetActive(true);
        _refineStatusWidget.MaterialSelected = false;
        _refineStatusWidget.ResetNetworkButton();

        // Reset sell state
        _sellState = false;

        // Set it to expand when there are no ingredients
        _materialRefiningPanel.ForceSellOn(_sellState);

        // The mediator exists only after InitWidgetMediator, so resets before that skip the
        // material reload.
        if (_mediator != null)
        {
            (_mediator as CraftMaterialsTabMediator).UpdateMaterials();
        }
    }

    /// <summary>
    /// Handle the tap on the sell widget
    /// </summary>
    /// <param name="item"></param>
    private void OnCraftingSellRowClicked(ItemInfo item)
    {
        // Moves the item back from the sell list to the grid so it is not lost from view.
        _materialRefiningPanel.AddItemInfo(item);
        _sellWidget.Remove(item);
    }

    /// <summary>
    /// Called when enabled, reset the panel
    /// </summary>
    private void OnEnable()
    {
        // Trigger UI point events for the squad background and toy camera
        Crafting.TriggerOnScreenUIPoints(_materialRefiningPanel.GetCamScreenCenterGO(),
            _materialRefiningPanel.GetCamScreenEdgeGO());

        ResetPanelState();
    }

    /// <summary>
    /// Init this widget
    /// </summary>
    public void InitWidgetMediator()
    {
        if (_mediator == null)
        {
            _mediator = new CraftMaterialsTabMediator(this);
            // Set only when the mediator is first created, so later calls keep any changed
            // interval.
            UpdateInterval = 1.0f;    // Default update Interval
        }

        // Trigger UI point events for the squad background and toy camera
        Crafting.TriggerOnScreenUIPoints(_materialRefiningPanel.GetCamScreenCenterGO(),
            _materialRefiningPanel.GetCamScreenEdgeGO());

        ResetPanelState();
    }

    /// <summary>
    /// Remove mediator
    /// </summary>
    public void DestroyWidgetMediator()
    {
        RemoveMediator();
    }

    /// <summary>
    /// Trigger the toy camera focal points to align themselves with the screen game objects
    /// </summary>
    public void TriggerCameraRefresh()
    {
        // Trigger UI point events for the squad background and toy camera
        Crafting.TriggerOnScreenUIPoints(_materialRefiningPanel.GetCamScreenCenterGO(),
            _materialRefiningPanel.GetCamScreenEdgeGO());
    }

    private void OnRefineClick(GameObject go)
    {
        // With nothing selected, the refine button does nothing.
        if (_materialRefiningPanel.SelectedItemInfo == null)
        {
            return;
        }

        CraftingService.RefineMaterial(
            _materialRefiningPanel.SelectedItemInfo.Type,
            _materialRefiningPanel.SelectedItemInfo.ItemId,
            _materialRefiningPanel.SelectedItemInfo.Level,
            new CallbackContainer<int>((materialId) =>
            {
                // Both success and error reset the panel, so the selection and network button
                // never stay stuck.
                Crafting.TriggerOnRefineMaterials();
                ResetPanelState();
            },
            (error) => { ResetPanelState(); })
        );
    }

    /// <summary>
    /// Final callback after the sell animation of the arrow going upwards ifintito the widget and the number
    /// bubble falls completes. Just turns off the widget again
    /// </summary>
    /// <param name="comp"></param>
    private void OnSellAnimCompleted(MonoBehaviour comp)
    {
        _sellWidget.gameObject.SetActive(false);
    }

    /// <summary>
    /// Called when the user clicks on the sell material widget
    /// When the widget is full it will pop up a dialog and if the user confirms
    /// it then proceed with the sale
    /// </summary>
    /// <param name="go"></param>
    private void OnSellMaterialClick(GameObject go)
    {
        // When the sale's silver is more than the remaining capacity, the player must confirm
        // first.
        if (_sellWidget.ExceedsCapacity)
        {
            Utilities.ShowAlert(Alert.AlertType.continueOrCancel, L10NUtils.Localize("market_warning_title"),
                L10NUtils.Localize("market_warning"), (action) =>
                {
                    if (action == Alert.Action.confirmed)
                    {
                        SellItems();
                    }
                    else
                    {
                        // On cancel, only the button is reset; the items stay queued for sale.
                        _sellWidget.ResetSellButton();
                    }
                }, 0);
        }
        else
        {
            SellItems();
        }
    }

    /// <summary>
    /// Sells the silver refining products and resets the sell widget on success
    /// </summary>
    private void SellItems()
    {
        CraftingService.SellInventoryItems(_sellWidget.GetItemsForSale(),
            new CallbackContainer<bool>(
                (item) =>
                {
                    // Read the total before resetting, because the reset clears the sell widget.
                    int totalSilver = _sellWidget.TotalSilverCost;
                    ResetPanelState(false);
                    // The widget is hidden in OnSellAnimCompleted once the animation ends.
                    _sellWidget.PlaySellAnim(totalSilver, OnSellAnimCompleted);
                },
                (error) => { _sellWidget.Clear(); }
            )
        );
    }

    /// <summary>
    /// Handler for when the sell state is toggled on and the user clicks on the cancel button
    /// 
    /// 1. Set the state for the widget fix bug 7532
    /// 2. Pops the current screen off the history and goes back to the main crafting screen
    /// </summary>
    /// <param name="go"></param>
    private void OnCancelSellMaterialClick(GameObject go)
    {
        // Switch back to refine mode before popping, so the history handler finds the tab already
        // out of sell mode.
        ChangeState(false);
        _stateManager.PopTopmostScreenState();
    }

    /// <summary>
    /// Handle the click on the material list
    /// </summary>
    /// <param name="item"></param>
    /// <param name="numberItemsSelected"></param>
    private void OnMaterialSelected(ItemInfo item, int numberItemsSelected)
    {
        if (_materialRefiningPanel.Mode == ItemInfoGrid.SelectionMode.Refine)
        {
            // Any selection enables the status widget; the state below decides whether refining is
            // allowed.
            _refineStatusWidget.MaterialSelected = (numberItemsSelected > 0);

            if (numberItemsSelected > 0)
            {
                bool civicCenterUnlockBlacksmith = DistrictService.HasUpgrade(Utilities.DISTRICT_CIVIC,
                    Utilities.BLACKSMITH_UPGRADE_ID);

                RefineMaterialStatusWidget.State resultState = RefineMaterialStatusWidget.State.Refine;
                // Checks run in priority order: a missing blacksmith upgrade, then max level, then
                // too few materials.
                if (!civicCenterUnlockBlacksmith)
                {
                    resultState = RefineMaterialStatusWidget.State.RequiresBuilding;
                }
                else if (item.Level == CraftingService.GetMaxRefineLevel(item.Type, item.ItemId))
                {
                    resultState = RefineMaterialStatusWidget.State.MaxLevelAlready;
                }
                else if (numberItemsSelected < CraftingService.GetNumMaterialsPerRefine())
                {
                    resultState = RefineMaterialStatusWidget.State.NotEnoughMaterials;
                }

                Belvevik.Kotr.Model.Resources resources = SettlementService.GetCurrentResources();
                _refineStatusWidget.SetData(resultState, item, resources.Silver, numberItemsSelected);
            }
        }
        else if (_materialRefiningPanel.Mode == ItemInfoGrid.SelectionMode.Sell)
        {
            // In sell mode a tap moves the item from the grid into the sell widget.
            _sellWidget.Add(item);
            _materialRefiningPanel.RemoveItemInfo(item);
        }
    }

    /// <summary>
    /// Sets the data of the material inventory grid
    /// </summary>
    /// <param name="data"></param>
    /// <param name="scrollToAndHighlightLastUnlockedRow"></param>
    public void SetMaterialRefiningPanelData(List<ItemInfo> data, bool scrollToAndHighlightLastUnlockedRow)
    {
        if (_materialRefiningPanel != null)
        {
            _materialRefiningPanel.SetData(data, scrollToAndHighlightLastUnlockedRow);
        }
    }

    /// <summary>
    /// Sets inventory details for the inventory grid
    /// </summary>
    /// <param name="inventorySize"></param>
    /// <param name="emptySlotCount"></param>
    /// <param name="numExtensionsApplied"></param>
    /// <param name="extensionsAvailable"></param>
    /// <param name="nextExtensionCost"></param>
    /// <param name="nextExtensionAdditionalSlots"></param>
    public void SetInventoryDetails(int inventorySize, int emptySlotCount, int numExtensionsApplied,
        bool extensionsAvailable, int nextExtensionCost, int nextExtensionAdditionalSlots)
    {
        if (_materialRefiningPanel != null)
        {
            _materialRefiningPanel.SetInventoryDetails(inventorySize, emptySlotCount, numExtensionsApplied,
                extensionsAvailable, nextExtensionCost, nextExtensionAdditionalSlots);
        }
    }

    /// <summary>
    /// Call the mneidator to buy more slots
    /// </summary>
    /// <param name="button"></param>
    private void BuySlots(PremiumButton button)
    {
        if (_mediator != null)
        {
            (_mediator as CraftMaterialsTabMediator).BuyMoreMaterialSlots();
        }
    }

    /// <summary>
    /// Change whether or not we show the refine tab or the sell tab
    /// </summary>
    /// <param name="targetState">true to show the sell tab, false to show the refine tab</param>
    private void ChangeState(bool targetState)
    {
        _sellState = targetState;
        // The sell and refine widgets are always shown one at a time, never both.
        _sellWidget.gameObject.SetActive(_sellState);
        _refineStatusWidget.gameObject.SetActive(!_sellState);

        if (_mediator != null)
        {
            (_mediator as CraftMaterialsTabMediator).UpdateMaterials();
        }

        // The mode is set after the material reload, so the reloaded grid gets the mode on this
        // line.
        _materialRefiningPanel.Mode =
            (_sellState) ? ItemInfoGrid.SelectionMode.Sell : ItemInfoGrid.SelectionMode.Refine;

        // Clear the sell widget when in refine state
        if (!_sellState)
        {
            _sellWidget.Clear();
        }
        // Else Disable the status and the refine button when the refine widget is active
        else
        {
            _refineStatusWidget.MaterialSelected = false;
        }

        // Set it to expand when there are no ingredients
        _materialRefiningPanel.ForceSellOn(_sellState);
    }

    /// <summary>
    /// Called when the add button in the item info slot is clicked
    /// ituse to revert to refineset
    /// </summary>
    /// <param name="go"></param>
    private void OnPlusStateChange(GameObject go)
    {
        ChangeState(false);
    }

    /// <summary>
    /// Called when the add button in the item info slot is clicked
    /// This toggles the flag and changes the button state
    /// 
    /// 1. Set the state for the widget fix bug 7532
    /// 2. Push the current state ontop of the history, when the sell state is activated.
    ///    this allows back button handling.
    /// </summary>
    /// <param name="go"></param>
    private void OnSellStateChange(GameObject go)
    {
        // Stop any running sell animation so its completion callback does not hide the widget we
        // are about to show.
        if (_sellWidget.IsSellAnimPlaying)
        {
            _sellWidget.CancelSellAnim();
        }

        // Two history states are pushed only when entering sell mode; OnScreenStateChanged uses
        // their ids 0 and 1 to leave it again.
        if (!_sellState)
        {
            // Dummy handlers to trigger our screen state change
            _stateManager.PushTopmostScreenState(new HistoryState(0));
            _stateManager.PushTopmostScreenState(new HistoryState(1));
        }

        ChangeState(!_sellState);
    }
}
