/*
 * Drives the ant crowds in the settlement from game state. Start creates and registers an
 * AntMediator, empties every production path, runs UpdateAnts once, then schedules it every 2
 * seconds after a 2 second delay. UpdateAnts sets each production path from its district's worker
 * count, sets the civic and keep crowds from the share of built upgrades, and turns building
 * crowds on or off depending on whether a named child exists under "Visuals Holder". ActivatePath
 * fills one production path in a chosen direction, and a coroutine empties it 60 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.UI;
using System;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Shared.Utility;

[Serializable]
public class AntController : MediatedUi
{
    public enum AntMovement
    {
        Forward,
        Backward,
        PingPong
    }

    [Serializable]
    public class BuildingReq
    {
        public string buildingID;
        public PeopleSim ants;
        public bool buildingExists = true;
    }

    public List<PeopleSim> _peoplePaths;
    public PeopleSim _civicPeople;
    public PeopleSim _keepPeople;
    public List<BuildingReq> _buildingAnts;
    GameObject _visualsHolder;

    /// <summary>
    /// Order matters: entry i here drives _peoplePaths[i], so both lists must hold matching
    /// districts in the same order.
    /// </summary>
    public List<string> _districtIds = new List<string>()
    {
        Utilities.DISTRICT_FOOD_PRODUCTION,
        Utilities.DISTRICT_ORE_PRODUCTION,
        Utilities.DISTRICT_STONE_PRODUCTION ,
        Utilities.DISTRICT_TIMBER_PRODUCTION
    };

    void Start()
    {
        _mediator = new Belvevik.Kotr.View.Settlement.Mediators.AntMediator(this);
        _mediator.RegisterEvents();
        foreach (var sim in _peoplePaths)
        {
            sim.SetAvailablePercentage(0);
        }
        InvokeRepeating("UpdateAnts", 2f, 2f);

        // This first call runs before _visualsHolder is looked up on the next line, so it depends
        // on the lookup retry inside UpdateAnts.
        UpdateAnts();
        _visualsHolder = GameObject.Find("Visuals Holder");
    }

    private void UpdateAnts()
    {
        foreach (var id in _districtIds)
        {
            int count = DistrictService.GetWorkerCounts()[id];
            // Ten workers fill a path: 4 workers give 0.4, 15 give 1, and 0 still gives the 0.1
            // floor.
            float percent = Mathf.Clamp(count / 10f, .1f, 1);
            _peoplePaths[_districtIds.IndexOf(id)].SetAvailablePercentage(percent);
        }

        // Float division avoids integer truncation: 3 of 12 built upgrades gives 0.25.
        float cp = (float) DistrictService.GetBuiltUpgrades(
            Utilities.DISTRICT_CIVIC, true).Count / (float) DistrictService.GetUpgradeCount(Utilities.DISTRICT_CIVIC);
        _civicPeople.SetAvailablePercentage(Mathf.Clamp(cp, .1f, 1));

        float kp = (float) DistrictService.GetBuiltUpgrades(
            Utilities.DISTRICT_KEEP, true).Count / (float) DistrictService.GetUpgradeCount(Utilities.DISTRICT_KEEP);
        _keepPeople.SetAvailablePercentage(Mathf.Clamp(kp, .1f, 1));

        // Retries the lookup on every tick, so the building crowds start updating once the holder
        // object appears in the scene.
        if (_visualsHolder == null)
        {
            _visualsHolder = GameObject.Find("Visuals Holder");
        }

        if( _visualsHolder == null )
        {
            return;
        }

        foreach (var building in _buildingAnts)
        {
            // Enable if this building is present, or if it is absent when buildingExists is false
            bool b = false;
            // Presence is tested by looking up a child of the holder named by buildingID.
            bool ex = _visualsHolder.transform.Find(building.buildingID) != null;
            b = ex;
            if (building.buildingExists == false)
            {
                b = ex == false;
            }

            // Building crowds are all or nothing, unlike the scaled district paths.
            building.ants.SetAvailablePercentage((b == true) ? 1 : 0);
            if (building.ants.renderer != null)
            {
                // Hides the renderer whenever the sim reports no active people.
                building.ants.renderer.enabled = building.ants._activePeople > 0;
            }
        }
    }

    public void ActivatePath(string districtId, AntMovement direction)
    {
        // The keep has no production path, so requests for it are ignored.
        if (districtId == Utilities.DISTRICT_KEEP)
        {
            return;
        }

        // districtId must be one of the four production ids; otherwise IndexOf gives -1 and the
        // list indexer throws.
        int index = _districtIds.IndexOf(districtId);
        _peoplePaths[index].SetAvailablePercentage(1f);
        
        // PingPong has no case, so the path stays full with its current spawn type and no stop is
        // scheduled. On its next tick the repeating UpdateAnts sets the percentage back from the
        // worker count.
        switch (direction)
        {
            case AntMovement.Forward:
                _peoplePaths[index].SetSpawnType(PeopleSim.SpawnType.Forward);
                _peoplePaths[index].OverrideSpawnRatios(true, 100f, true, 0f);
                StartCoroutine(StopSpawn(_peoplePaths[index]));
                break;
            case AntMovement.Backward:
                _peoplePaths[index].SetSpawnType(PeopleSim.SpawnType.Reverse);
                _peoplePaths[index].OverrideSpawnRatios(true, 0f, true, 100f);
                StartCoroutine(StopSpawn(_peoplePaths[index]));
                break;
        }
    }

    private IEnumerator StopSpawn(PeopleSim sim)
    {
        yield return new WaitForSeconds(60f);
        // Empties the path after the wait, even if UpdateAnts or another activation has changed it
        // in the meantime.
        sim.SetAvailablePercentage(0f);
    }
}
