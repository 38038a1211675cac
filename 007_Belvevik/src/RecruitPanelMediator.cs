/*
 * Drives the recruitment panel. The constructor reads the keep's upgrade tree once to learn which
 * keep upgrade unlocks each unit. UpdateContents then sends the sorted troop pool, current
 * resources and these unlock maps to the panel, and it reruns on sync completion, when recruiter
 * tasks start, and on periodic updates. The remaining public methods answer the panel's questions
 * about reserves, troops assigned to commanders and recruiter queue slots, reading the services
 * fresh on each call.
 */
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

using System.Collections.Generic;
using System;

public class RecruitPanelMediator : BaseMediator
{
    private RecruitPanel _ui;
    // Dictionary that stores unitId as key and corresponding requiredBuildings as value
    private Dictionary<int, string> _requiredBuildings = new Dictionary<int, string>();
    // Dictionary that stores unitId as key and corresponding requiredBuildingIds as value
    private Dictionary<int, string> _requiredBuildingIds = new Dictionary<int, string>();

    public RecruitPanelMediator (RecruitPanel ui)
	{
        _ui = ui;
        RegisterEvents();
        _requiredBuildings.Clear();
        _requiredBuildingIds.Clear();
        // Tiers are walked in order, so if a unit appears under several upgrades, the last one
        // seen wins in both maps.
        foreach (List<UpgradeQuery> tierList in DistrictService.GetUpgradeTree(Utilities.DISTRICT_KEEP))
        {
            foreach (UpgradeQuery upgrade in tierList)
            {
                List<string> abilities = DistrictService.GetUpgradeAbilities(Utilities.DISTRICT_KEEP, upgrade.Id);
                foreach (string ability in abilities)
                {
                    int unitId = -1;
                    // Unit abilities carry the id after a five-character prefix, so UNIT_12 gives
                    // 12, and a non-numeric suffix makes int.Parse throw. Any other ability leaves
                    // unitId at -1, so key -1 ends up holding the upgrade of the last non-unit
                    // ability.
                    if (ability.StartsWith("UNIT"))
                    {
                        unitId = int.Parse(ability.Substring(5));
                    }
                    _requiredBuildings[unitId] = CreateLocalisableID(upgrade.Id, Utilities.DISTRICT_KEEP);
                    _requiredBuildingIds[unitId] = upgrade.Id;
                }
            }
        }
        UpdateContents();
    }

    private string CreateLocalisableID(string upgradeID, string districtId)
    {
        // The localisation key is the race id, district id and upgrade id joined with underscores.
        return L10NUtils.Localize(string.Format("{0}_{1}_{2}", SettlementService.GetRaceId(), districtId, upgradeID));
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents ();
        GameEvents.OnSyncComplete += HandleSyncResponse;
        TaskEvents.OnTaskStarted += HandleSpawnMilitary;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        GameEvents.OnSyncComplete -= HandleSyncResponse;
        TaskEvents.OnTaskStarted -= HandleSpawnMilitary;
    }

    private void HandleSyncResponse()
    {
        UpdateContents();
    }

    private void HandleSpawnMilitary(QueueData.QueueType type)
    {
        // Only recruiter tasks matter here. The panel is told its network wait is over before its
        // contents are redrawn.
        if (type == QueueData.QueueType.RECRUITER)
        {
            _ui.NotifyNetworkActivityComplete();       
            UpdateContents();
        }
    }

    public void UpdateContents()
    {
        bool upgradeAvailable = false;
        // queueCount and upgradeAvailable go to the panel as fixed values.
        int queueCount = 100000;

        List<UnitInfo> units = MilitaryService.GetTroopPool(false);

        // Units are ordered by the Id of their required commander level; ties are broken by unit
        // id so the order is the same on every update.
        units.Sort(new Comparison<UnitInfo>( (UnitInfo lhs, UnitInfo rhs) => {
            var lhsRequired = CommanderService.GetRequiredLevelToCommandTroop(lhs.Id);
            var rhsRequired = CommanderService.GetRequiredLevelToCommandTroop(rhs.Id);
            // Units with no level requirement sort ahead of all others.
            int lhsLevel = lhsRequired != null ? lhsRequired.Id : int.MinValue;
            int rhsLevel = rhsRequired != null ? rhsRequired.Id : int.MinValue;
            if (lhsLevel == rhsLevel)
            {
                return lhs.Id.CompareTo(rhs.Id);
            }

            return lhsLevel.CompareTo(rhsLevel);
        }));

        _ui.UpdateTroopPanels(units, SettlementService.GetCurrentResources(), _requiredBuildings, _requiredBuildingIds, queueCount, upgradeAvailable);
    }

    public override void PeriodicUpdate() {
        UpdateContents();
    }

    public bool RecruitmentPossible ()
    {
        // This is true while recruiters outnumber queued items; for example, 3 recruiters with 2
        // queued allow one more.
        return (SettlementService.GetQueueData().NumRecruiters > SettlementService.GetQueueData().RecruiterQueue.Count);
    }

    public int GetReserveCount(int unitId)
    {
        // Returns the count of the first pool entry with this id, or 0 if the unit is not in the
        // pool.
        List<UnitInfo> units = MilitaryService.GetTroopPool(false);
        foreach (UnitInfo unitInfo in units)
        {
            if (unitInfo.Id == unitId)
            {
                return unitInfo.Count;
            }
        }

        return 0;
    }

    public int GetAssignedCount(int unitId)
    {
        List<CommanderData> commanders = CommanderService.GetAllCommanders(CommanderSpec.Platform.ALL);
        int total = 0;

        foreach (CommanderData commander in commanders)
        {
            // Commanders with no commander object or no units are skipped. The unit's counts are
            // summed over every slot of every other commander.
            if (commander.Commander != null && commander.Commander.TotalUnits > 0)
            {
                List<UnitSlot> slots = commander.Commander.Army.TroopSlots;
                foreach (UnitSlot unit in slots)
                {
                    if (unit.UnitId == unitId)
                    {
                        total += unit.Count;
                    }
                }
            }
        }

        return total;
    }

    public int GetFreeSlotsCount()
    {
        QueueData data = SettlementService.GetQueueData();
        // This is the same difference that RecruitmentPossible tests, returned as a number.
        return data.NumRecruiters - data.RecruiterQueue.Count;
    }

    public int GetCollectSlotsCount()
    {
        QueueData data = SettlementService.GetQueueData();
        int collectSlotCount = 0;
        for (int i = 0; i < data.RecruiterQueue.Count; i ++)
        {
            QueueItem item = data.RecruiterQueue[i];
            // Only items whose timer is exactly 0 count as ready to collect.
            if ( item.TimeRemaining == 0)
            {
                collectSlotCount++;
            }
        }

        return collectSlotCount;
    }
}
