/*
 * Mediator for the loot-collection screen. GetData fetches a commander's loot slots from
 * CraftingService and passes the list to the screen. ReEvaluate asks the screen to validate the
 * most recently fetched list; before any GetData call that list is empty.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared;
using Belvevik.Shared.Utility;

public class CollectionLootScreenMediator : BaseMediator
{
	/// <summary>
	/// Static and shared by every instance; each constructor appends the five district IDs again.
	/// </summary>
	private static List<String> districtIDs = new List<String>();
    protected CollectLootScreen _ui;
    protected List<LootSlot> _lootItems = new List<LootSlot>();

    public CollectionLootScreenMediator(CollectLootScreen ui)
    {
        _ui = ui;

        districtIDs.Add ( Utilities.DISTRICT_FOOD_PRODUCTION );
		districtIDs.Add ( Utilities.DISTRICT_ORE_PRODUCTION );
		districtIDs.Add ( Utilities.DISTRICT_STONE_PRODUCTION );
		districtIDs.Add ( Utilities.DISTRICT_TIMBER_PRODUCTION );
		districtIDs.Add ( Utilities.DISTRICT_KEEP );


        RegisterEvents();
    }

    /****************************************
	 * GetData
	 ***************************************/
	public void GetData(int commanderId)
	{
        LootSlots data = CraftingService.GetLootSlots(commanderId);
		_lootItems = data.LootSlotList;
        _ui.SetData(_lootItems);
	}

    /// <summary>
    /// Only defers to the base; it is called once from the constructor.
    /// </summary>
    public override void RegisterEvents()
    {
        base.RegisterEvents();
    }

    public void ReEvaluate()
    {
        _ui.ValidateData(_lootItems);
    }

    /// <summary>
    /// Does nothing on each periodic tick.
    /// </summary>
    public override void PeriodicUpdate()
    {

    }
}
