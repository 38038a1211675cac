/*
 * Feeds CraftItemsTab from the game services: each periodic tick pushes commander availability and
 * remaining silver room, and UpdateItems reloads the inventory and item list.
 */
using Belvevik.Kotr.View.Mediators;
using Belvevik;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Model;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;

public class CraftItemsTabMediator : BaseMediator
{
	private CraftItemsTab _ui = null;

	public CraftItemsTabMediator(CraftItemsTab ui)
	{
		_ui = ui;
		RegisterEvents();
	}

	override public void PeriodicUpdate()
	{
		base.PeriodicUpdate();
		_ui.UpdateCommanderRosteredState(CommanderService.IsRosterEmpty());

		Belvevik.Kotr.Model.Resources resources = SettlementService.GetCurrentResources();
		// Free room under the cap, for example a cap of 1000 with 750 held gives 250.
		_ui.RemainingSilverCapacity = resources.ResourceCaps.Silver - resources.Silver;
	}

    public void UpdateItems()
    {
        ItemInventory inventory = CraftingService.GetItemInventory();
        // With no inventory nothing is pushed, and the grid keeps its current data.
        if (inventory != null)
        {
            _ui.SetInventoryDetails(inventory);
            _ui.SetItemInfoGrid(CraftingService.GetMyItems());
        }
    }
}
