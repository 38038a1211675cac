/*
 * Finds districts whose walls are offline and reports one repairable wall per district, plus the
 * current resources, to WallRepairMediatedUI. PeriodicUpdate is called from the UI and again
 * whenever a district-repaired event arrives; it scans a fixed list of five districts. RepairWalls
 * passes a repair request to DistrictService. The handler is attached to a static event, so
 * OnDestroy has to detach it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.Events.Server;
using Services = Belvevik.Kotr.Services.ClientSingleton;
using Belvevik.Shared.Utility;
using Belvevik.StateManager.API;

public class WallRepairMediator : BaseMediator
{
    public class Fire
    {
        public string districtID;
        public string buildingID;

        public int timberCost;
        public int stoneCost;
    }

    protected WallRepairMediatedUI _ui;
    protected List<Fire> _fires;
    /// <summary>
    /// Static and refilled by each constructor, so all instances share one list; clearing it first
    /// keeps it at five entries.
    /// </summary>
    static List<string> districtIDs = new List<string>();

    public WallRepairMediator(WallRepairMediatedUI ui)
    {
        this._ui = ui;

        districtIDs.Clear();
        districtIDs.Add(Utilities.DISTRICT_FOOD_PRODUCTION);
        districtIDs.Add(Utilities.DISTRICT_ORE_PRODUCTION);
        districtIDs.Add(Utilities.DISTRICT_STONE_PRODUCTION);
        districtIDs.Add(Utilities.DISTRICT_TIMBER_PRODUCTION);
        districtIDs.Add(Utilities.DISTRICT_KEEP);
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

        DistrictEvents.OnDistrictRepaired += HandleRepairResponse;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        DistrictEvents.OnDistrictRepaired -= HandleRepairResponse;           
    }

    protected virtual void HandleRepairResponse(string districtId)
    {
        PeriodicUpdate();
    }

    #region WallRepairMediatedUI public methods

    public void RepairWalls(string districtID)
    {
        DistrictService.RepairWall(districtID);
    }

    #endregion

    #region BaseMediator implementation

    public override void PeriodicUpdate()
    {
        //this gets called every second. It's an O(n)
        List<Fire> newFires = new List<Fire>();
        foreach(string district in districtIDs)
        {
            if (DistrictService.IsWallOnline(district) == false)
            {
                List<string> builtWalls = new List<string>();
                foreach (string upgrade in DistrictService.GetBuiltUpgrades(district, true))
                {
                    // Any built upgrade whose lowercased id contains "wall" counts.
                    if (upgrade.ToLower().Contains("wall"))
                    {
                        builtWalls.Add(upgrade);
                    }
                }

                if (builtWalls.Count > 0)
                {
                    // The last id after sorting is used, so of "wall_1" and "wall_2", "wall_2" is
                    // reported.
                    builtWalls.Sort();  // if there are multiple windows w/ some missing, which is first? default to last highest
                    string mostUsedWall = builtWalls[builtWalls.Count - 1]; 
                    Fire f = new Fire();
                    f.buildingID = mostUsedWall;
                    f.districtID = district;
                    // Costs are a fortieth of the upgrade's full cost, truncated by integer
                    // division: a stone cost of 1000 becomes 25, and anything under 40 becomes 0.
                    f.stoneCost = DistrictService.GetUpgrade(district, mostUsedWall).StoneCost / 40;
                    f.timberCost = DistrictService.GetUpgrade(district, mostUsedWall).TimberCost / 40;    // 40 could be refactored to reflect % of damage
                    newFires.Add(f);
                }
            }
        }
        // The full list is sent each time, even when empty, so the UI hides fires that are no
        // longer reported.
        _ui.UpdateFires(SettlementService.GetCurrentResources(), newFires);
    }
    #endregion
}
