/*
 * Feeds the materials tab its inventory data and remaining silver capacity, and handles buying
 * extra material slots. PeriodicUpdate reports the silver room left as the cap minus current
 * silver, so a cap of 1000 with 750 held gives 250. BuyMoreMaterialSlots asks CraftingService to
 * extend the material inventory. Both success and error reset the tab and reload materials, but
 * only success scrolls to and highlights the newly unlocked row.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Server.Api;
using Resources = Belvevik.Kotr.Model.Resources;

public class CraftMaterialsTabMediator : BaseMediator
{
	// The widget manager
    private CraftMaterialsTab _ui;

    /// <summary>Initializes a new instance of the <see cref="CraftMaterialsTabMediator"/> class.</summary>
    /// <param name="ui">The ui.</param>
    public CraftMaterialsTabMediator(CraftMaterialsTab ui)
    {
        _ui = ui;
        RegisterEvents();
    }

    public override void PeriodicUpdate()
    {
        base.PeriodicUpdate();

        Resources resources = SettlementService.GetCurrentResources();
        _ui.RemainingSilverCapacity = resources.ResourceCaps.Silver - resources.Silver;
    }

    public void BuyMoreMaterialSlots()
    {
        CraftingService.ExtendInventory(
            ItemType.MATERIAL,
            new CallbackContainer<ItemType>(BuySlotsComplete, BuySlotsError)
        );
    }

    private void BuySlotsComplete(ItemType type)
    {
        _ui.ResetPanelState();
        UpdateMaterials(true); 
    }

    private void BuySlotsError(GSError error)
    {
        _ui.ResetPanelState();
        UpdateMaterials();
    }

    public void UpdateMaterials(bool scrollToAndHighlightLastUnlockedRow = false)
    {
        ItemInventory materialInventory = CraftingService.GetMaterialInventory();

        // When the service returns no inventory, neither the slot details nor the grid are
        // updated, so the tab keeps what it last showed.
        if (materialInventory != null)
        {
            _ui.SetInventoryDetails(materialInventory.InventorySize, materialInventory.EmptySlotCount,
                materialInventory.NumExtensions, materialInventory.ExtensionsAvailable,
                materialInventory.NextExtensionCost, materialInventory.NextExtensionAdditionalSlots);

            _ui.SetMaterialRefiningPanelData(CraftingService.GetMyMaterials(), scrollToAndHighlightLastUnlockedRow);
        }
    }
}
