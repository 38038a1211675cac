/*
 * Gives building screens read access to the district, settlement and military services. Most
 * members pass straight through to a service call, and a few derive values: whether an upgrade is
 * a wall, how mod ids are classed, the previous wall level's stats and builder queue counts.
 * Besides these lookups it holds only constant ids.
 */
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;

public class BuildingScreenMediator : BaseMediator {
    /// <summary>
    /// Mod ids are matched against these in lower case.
    /// </summary>
    private static readonly string WALL_TC_MOD_ID = "wall_troop_count";
    private static readonly string WORKER_CAP_MOD_ID = "worker_cap";
    private static readonly string WORKER_SLOT_MOD_ID= "worker_slot";


    private const string wallupgrade = "WALL";
    /// <summary>
    /// Both tests must pass: the upper-cased id must contain "WALL", and the district service must
    /// also report a wall upgrade. Only the service's answer is logged.
    /// </summary>
    public bool IsWall(string upgradeId) {
        bool isWall = upgradeId.ToUpperInvariant().Contains(wallupgrade);
        bool isWall2 =Belvevik.Kotr.Service.DistrictService.IsWallUpgradeStatic(upgradeId);
        Logger.LogUi(LogLevel.INFO,upgradeId+" IsWall Answer:"+isWall2.ToString());
        return isWall && isWall2;
    }

    public bool IsWatchtower(string upgradeId) {
        return Belvevik.Kotr.Service.DistrictService.IsWatchtowerUpgradeStatic(upgradeId);
    }

    /// <summary>
    /// Case-insensitive, so "Wall_Troop_Count" also matches.
    /// </summary>
    public bool IsTroopCountMod(string modId) {
        return modId.ToLowerInvariant().Equals(WALL_TC_MOD_ID);
    }

    public bool IsWorkerMod(string modId) {
        string modIdLower = modId.ToLowerInvariant();
        return modIdLower.Equals(WORKER_CAP_MOD_ID) || modIdLower.Equals(WORKER_SLOT_MOD_ID);
    }

    public IUpgradeQuery GetUpgrade(string districtId, string buildingId) {
        return DistrictService.GetUpgrade(districtId, buildingId);
    }

    public Resources GetCurrentResources() {
        return SettlementService.GetCurrentResources();
    }

    public Dictionary<string, float> GetUpgradeMods(string districtId, string buildingId) {
       return DistrictService.GetUpgradeMods(districtId, buildingId);
    }

    public List<string> GetUpgradeAbilities(string districtId, string buildingId) {
        return DistrictService.GetUpgradeAbilities(districtId, buildingId);
    }

    public string GetRootLevelId(string buildingId) {
        return DistrictService.GetRootLevelId(buildingId);
    }

    public string GetRaceId() {
        return SettlementService.GetRaceId();
    }

    public int GetWallsAttack(int troopCount) {
        return MilitaryService.GetWallsStatsForTroopCount(troopCount).AttackVal;
    }

    public int GetWallsHP(int troopCount) {
        return MilitaryService.GetWallsStatsForTroopCount(troopCount).HPVal;
    }

    public WallsStatValues GetCurrentWallStats(string districtId) {
        return MilitaryService.GetWallsStats()[districtId];
    }

    /// <summary>
    /// The cast to int drops any fractional part of the service's rate.
    /// </summary>
    public int GetItemsPerHour() {
        return (int) DistrictService.GetItemsPerHour();
    }

    /// <summary>
    /// Finds the prerequisite upgrade and reads its troop-count mod. If there is no prerequisite or
    /// it lacks that mod, stats for a troop count of 0 serve as the baseline. The mod key lookup
    /// here uses the exact lower-case id.
    /// </summary>
    public WallsStatValues GetPreviousWallStats(string districtId, string upgradeId) {
        IUpgradeQuery prevUpgrade = DistrictService.GetUpgrade(districtId, DistrictService.GetUpgradePrereq(districtId, (upgradeId)));
        int troopCount = 0;
        if(prevUpgrade != null && prevUpgrade.Mods.ContainsKey(WALL_TC_MOD_ID)) {
            troopCount = (int) prevUpgrade.Mods[WALL_TC_MOD_ID];
        }
        return MilitaryService.GetWallsStatsForTroopCount(troopCount);
    }

    /// <summary>
    /// Builders minus queued items; for example, 3 builders with 2 queued items gives 1.
    /// </summary>
    public int GetFreeSlotsCount() {
        QueueData queue = SettlementService.GetQueueData();
        return queue.NumBuilders - queue.BuilderQueue.Count;
    }

    /// <summary>
    /// Queue items with no time left are finished and waiting to be collected.
    /// </summary>
    public int GetCollectSlotsCount() {
        QueueData queueData = SettlementService.GetQueueData();
        int collectSlotsCount = 0;
        for (int i = 0; i < queueData.BuilderQueue.Count; i++) {
            QueueItem qi = queueData.BuilderQueue[i];
            if (qi.TimeRemaining == 0) {
                collectSlotsCount++;
            }
        }
        return collectSlotsCount;
    }

    /// <summary>
    /// Both district id and upgrade id must match exactly for an item to count.
    /// </summary>
    public bool IsBuildingInQueue(string districtId, string upgradeId) {
        QueueData queueData = SettlementService.GetQueueData();
        foreach (QueueItem qi in queueData.BuilderQueue) {
            if (qi.DistrictId == districtId && qi.StringIdentifier == upgradeId) {
                return true;
            }
        }
        return false;
    }
}
