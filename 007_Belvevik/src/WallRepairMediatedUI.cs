using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Api;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services.ClientConfig;

public class WallRepairMediatedUI : MediatedUi
{
    public SettlementManager _settlementManager;
    public GameObject _firePrefab;
    public List<Smoke> _fires;
    public Camera _cam;
    public Camera _uicam;
    
    /// <summary>
    /// The mediator is built here, so this UI does nothing before Start.
    /// </summary>
    void Start()
    {
        _mediator = new WallRepairMediator(this);
        _mediator.RegisterEvents();

        // Polls once a second, starting immediately.
        InvokeRepeating("UpdateStatus", 0f, 1f);         // use periodic, not update   
    }

    public bool RepairWallsClicked(string districtID, string buildingID)
    {
        //determine if we have the silver for the repair and can repair
        Smoke smoke = null;
        // No break, so with several markers in one district the last match wins.
        foreach (Smoke sm in _fires)
        {
            if (sm.DistrictID == districtID)
            {
                smoke = sm;
            }
        }
        if (smoke != null)
        {
            // Silver, stone and timber must all cover the cost. Otherwise it returns false and
            // sends nothing.
            if (SettlementService.GetCurrentResources().Silver >= smoke.SilverCost && SettlementService.GetCurrentResources().Stone >= smoke.StoneCost && SettlementService.GetCurrentResources().Timber >= smoke.TimberCost)
            {
                (_mediator as WallRepairMediator).RepairWalls(districtID);
                return true;
            }
        }
        return false;
    }

    void UpdateStatus()
    {
        // call mediator's signal to update this view if anything changed
        _mediator.PeriodicUpdate();
    }

    /// <summary>
    /// This is where the UI shows/hides the item we show when there's a damaged wall that needs to be repaired.  This is only looking
    /// at “Wall” damage.  Anything else we don’t care about the UI.  We still actually have to Repair (not just un-damage) Using Repair Upgrade
    /// though, for legacy reasons.
    /// </summary>
    /// <param name="currentResources"></param>
    /// <param name="fires"></param>
    public void UpdateFires(Belvevik.Kotr.Model.Resources currentResources, List<WallRepairMediator.Fire> fires)
    {
        // Only the first still-burning marker plays sound. New markers from this pass are not
        // counted.
        int first = 0;          // sound off except for at worst damage
        foreach (WallRepairMediator.Fire f in fires)
        {
            bool found = false;
            foreach(Smoke s in _fires)
            {
                if (f.districtID == s.DistrictID && f.buildingID == s.UpgradeID)     // fire still burning
                {
                    found = true;
                    s.EnableFireSound(first++ == 0);
                    s.UpdateCost(currentResources);
                }
            }
            if (found == false)
            {
                //create a new fire
                GameObject g = (GameObject)GameObject.Instantiate(_firePrefab);
                Smoke s = g.GetComponent<Smoke>();
                _fires.Add(s);
                s.RepairButtonClicked += RepairWallsClicked;
                s.DistrictID = f.districtID;
                s.UpgradeID = f.buildingID;
                s.cam = _cam;
                s.uicam = _uicam;
                // Silver cost is always 0 here.
                s.SetData(currentResources, 0 , f.timberCost, f.stoneCost, true, true);

                //this is a hack (literally, tons of hacks in this)
                g.transform.parent = this.transform;
                // The marker sits at the upgrade's icon offset measured from the settlement's half
                // extents. The x value is negated.
                UpgradeConfig cfg = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(f.buildingID)];
                Utilities.Assert(cfg != null);
                float xpos = _settlementManager.halfSettlementWidth - cfg.IconPositionX; 
                float ypos = _settlementManager.halfSettlementHeight - cfg.IconPositionY;
                g.transform.localScale = new Vector3(1f, 1f, 1f);
                g.transform.localPosition = new Vector3(-xpos, ypos, 0);
            }
        }
        // hide any not mentionned anymore
        foreach (Smoke s in _fires)
        {
            bool deleteIt = true;
            foreach (WallRepairMediator.Fire f in fires)
            {
                if (f.buildingID == s.UpgradeID)        // not sure if need district
                {
                    deleteIt = false;
                    break;
                }
            }
            if (deleteIt == true)
            {
                s.HideNow();
            }
        }
    }
}
