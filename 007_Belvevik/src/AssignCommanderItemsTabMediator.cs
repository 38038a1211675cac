/*
 * Mediator for the commander items tab: it subscribes to events on construction, refreshes the
 * tab's commander state on every periodic update, and pushes inventory data into the tab when
 * asked.
 */
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model.Items;
using UnityEngine;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context;
using Belvevik.Server.Api;
using Belvevik.Shared.UI;

public class AssignCommanderItemsTabMediator : BaseMediator
{
    private AssignCommanderItemsTab _ui;
    
    public AssignCommanderItemsTabMediator(AssignCommanderItemsTab ui)
    {
        _ui = ui;
        RegisterEvents();
    }
    
    public override void PeriodicUpdate()
    {
        base.PeriodicUpdate();
        _ui.UpdateCommanderState();
    }
    
    /// <summary>
    /// Does nothing when no inventory is available, so the grid keeps its previous contents.
    /// </summary>
    public void UpdateItems()
    {
        ItemInventory inventoryDetails = CraftingService.GetItemInventory(); 
        if (inventoryDetails != null)
        {
            _ui.SetInventoryDetails(inventoryDetails);
            _ui.SetItemInfoGrid(CraftingService.GetMyItems());
        }
    }
}
