/*
 * Keeps a local picture of the player's military by caching the Military, Districts, TaskQueue and
 * StaticModel models as the listeners registered in the constructor deliver them, then answers
 * queries from those cached copies. Queries about the troop pool, walls, recruitment and research
 * queues, equipment and army stats only work once the matching model has arrived, since the
 * backing members start out null. Recruit, research and disband actions build JSON bodies for
 * game-server endpoints and dispatch them asynchronously. On success they raise task or military
 * events; failures are logged. Unit and equipment lookups mostly go through the "TRINITY" race
 * spec.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;

namespace Belvevik.Kotr.Service
{
    public class MilitaryService : GSService
    {
        /// <summary>
        /// Latest TaskQueue model; it is null until HandleTaskUpdate runs, so the recruitment and
        /// research queries throw if called before the first task update.
        /// </summary>
        Model.TaskQueue _taskQueue;
        private RaceSpec _currentRace;

        /// <summary>
        /// Each listener simply replaces the cached model or values, so every query reflects
        /// whichever update of that model type arrived last.
        /// </summary>
        public MilitaryService(ServerContext context) : base(context)
        {
            Models.RegisterModelListener<Military>(HandleMilitaryUpdate);
            Models.RegisterModelListener<Districts>(HandleDistrictsUpdate);
            Models.RegisterModelListener<Model.TaskQueue>(HandleTaskUpdate);
            Models.RegisterModelListener<StaticModel>(HandleStaticModelUpdate);
        }

        /// <summary>
        /// The as-cast yields null for a model of another type, which then throws on the next line.
        /// The explicit cast to Spawner throws if the KEEP district is some other district type.
        /// </summary>
        public void HandleDistrictsUpdate(GSModel model)
        {
            Districts districtsModel = model as Districts;
            KeepDistrict = (Spawner)districtsModel.getDistrict("KEEP");
            DistrictSpecs = districtsModel.DistrictDict;
        }

        public Military Military { get; private set; }
        private Spawner KeepDistrict { set; get; }
        public Dictionary<string, RaceSpec> RaceSpecs { get; private set; }
        private Dictionary<string, District> DistrictSpecs { set; get; }
        public MaxStatValues MaximumStatValues { get; private set; }

        public RaceSpec CurrentRace { get { return _currentRace; } }

        public int VirtualWorkers { get; private set; }

        public Config Config { get; private set; }

        public Dictionary<string, WallState> GetWalls()
        {
            return Military.Walls;
        }

        private void HandleMilitaryUpdate(GSModel model)
        {
            Military = model as Military;
        }

        private void HandleTaskUpdate(GSModel model)
        {
            _taskQueue = model as Model.TaskQueue;
        }

        /// <summary>
        /// Refreshes config, KEEP virtual workers and race data on every static update. The maximum
        /// stats are computed only while MaximumStatValues.Defense is still 0, so later updates
        /// don't recompute them once any non-zero armour has been seen.
        /// </summary>
        private void HandleStaticModelUpdate(GSModel model)
        {
            StaticModel staticModel = model as StaticModel;
            Config = staticModel.Config;
            // Indexing throws KeyNotFoundException if the static model has no KEEP district spec;
            // a value of 0 here makes GetTotalRecruitmentTimeRemaining return null.
            VirtualWorkers = staticModel.DistrictSpecs["KEEP"].VirtualWorkers;
            RaceSpecs = staticModel.RaceSpecs;
            _currentRace = staticModel.GetTrinitySpec();
            if (MaximumStatValues.Defense == 0)
            {
                CalculateMaxStatValues();
            }
        }

        /// <summary>
        /// Gets the insurance cost for a kill streak of the given length
        /// </summary>
        /// <returns>The kill streak insurance cost.</returns>
        /// <param name="streakLength">Streak length.</param>
        public int GetKillStreakInsuranceCost(int streakLength)
        {
            // Linear in streak length: a streak of 5 with an insurance rate of 20 costs 100. It
            // reads the global ServerConfig static model, not the cached Config property.
            return streakLength * ServerConfig.StaticModel.MilitaryConfig.KillStreakInsuranceRate;
        }

        /// <summary>
        /// Walks the threshold list from the end and returns the highest index whose threshold the
        /// streak reaches, or -1 when none is reached or the list is empty. With thresholds [3, 5,
        /// 10], a streak of 7 skips 10 and returns 1; a streak of 2 returns -1.
        /// </summary>
        public int GetKillStreakIndex(int streakLength)
        {
            List<int> streaks = ServerConfig.StaticModel.MilitaryConfig.KillStreaks;
            int ret = -1;
            for (int i = streaks.Count - 1; i >= 0; i--)
            {
                if (streakLength >= streaks[i])
                {
                    ret = i;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Multipliers for one unit's stats, all set to the same starting value;
        /// CalculateMaxStatValues builds it with 1, so it leaves each stat unchanged.
        /// </summary>
        private struct UnitStatsModifier
        {
            public float DefenseMod;
            public float DisciplineMod;
            public float DisruptionMod;
            public float LethalDamageMod;
            public float NonLethalDamageMod;
            public float PanicMod;
            public float StealthMod;
            public float MoveRateMod;

            public UnitStatsModifier(float start)
            {
                DefenseMod = start;
                DisciplineMod = start;
                DisruptionMod = start;
                LethalDamageMod = start;
                NonLethalDamageMod = start;
                PanicMod = start;
                StealthMod = start;
                MoveRateMod = start;
            }
        }

        /// <summary>
        /// Scales base attack by unit type: ASSAULT and any unlisted type use attack as is,
        /// MANOEUVRE doubles it and RANGED triples it. For example, a RANGED unit with attack 4
        /// gives 12.
        /// </summary>
        private int GetLethalDamage(UnitSpec unit)
        {
            switch (unit.Type)
            {
                default:
                case "ASSAULT":
                    return unit.BattleStats.Attack;

                case "MANOEUVRE":
                    return unit.BattleStats.Attack * 2;

                case "RANGED":
                    return unit.BattleStats.Attack * 3;
            }
        }

        private int GetStealth(UnitSpec unit)
        {
            return 0;
        }

        /// <summary>
        /// Searches the whole pool, locked units included, and returns the count of the first entry
        /// with that id, or 0 if no entry matches.
        /// </summary>
        public int GetNumAvailableUnits(int unitId)
        {
            foreach (UnitInfo unit in GetTroopPool())
            {
                if (unit.Id == unitId)
                {
                    return unit.Count;
                }
            }

            return 0;
        }

        /// <summary>
        /// Sums counts across every pool entry, locked ones too.
        /// </summary>
        public int GetTotalPooledTroops()
        {
            var total = 0;
            foreach (var troop in GetTroopPool())
            {
                total += troop.Count;
            }
            return total;
        }

        /// <summary>
        /// Builds the maxima across every unit of every race, not just the current one. Unit id 10
        /// feeds only Stealth and MoveRatePerSecond; all other units feed only Defense and
        /// LethalDamage. Products are truncated to int, so armour 7 times modifier 1 stays 7.
        /// RaceSpecs must already be set.
        /// </summary>
        public void CalculateMaxStatValues()
        {
            MaxStatValues maxValues;

            maxValues = new MaxStatValues();

            foreach (var race in RaceSpecs.Values)
            {
                for (int i = 0; i < race.UnitSpecs.Count; i++)
                {
                    UnitStatsModifier mods = new UnitStatsModifier(1f);

                    // units other than thief
                    if (race.UnitSpecs[i].Id != 10)
                    {
                        maxValues.Defense = Math.Max(maxValues.Defense,
                            (int)(race.UnitSpecs[i].BattleStats.Armour * mods.DefenseMod));

                        maxValues.LethalDamage = Math.Max(maxValues.LethalDamage,
                            (int)(GetLethalDamage(race.UnitSpecs[i]) * mods.LethalDamageMod));
                    }
                    // thief only
                    else
                    {
                        maxValues.Stealth = Math.Max(maxValues.Stealth,
                            (int)(GetStealth(race.UnitSpecs[i]) * mods.StealthMod) );

                        maxValues.MoveRatePerSecond = Math.Max(maxValues.MoveRatePerSecond,
                            race.UnitSpecs[i].BattleStats.RoundedTravelSpeed * mods.MoveRateMod);
                    }
                }
            }

            MaximumStatValues = maxValues;
        }

        /// <summary>
        /// Throws KeyNotFoundException if RaceSpecs has no "TRINITY" entry;
        /// GetUnitStatsWithEquipment instead reads CurrentRace, which comes from GetTrinitySpec.
        /// </summary>
        public UnitSpec GetUnitSpec(int unitId)
        {
            return RaceSpecs["TRINITY"].GetUnitSpec(unitId);
        }

        /// <summary>
        /// Get list of all units the player controls.
        /// </summary>
        /// <param name="unlockedOnly">If true, only fetch unlocked troops. Default set to false.</param>
        /// <returns>Any player controlled unit.</returns>
        public List<UnitInfo> GetTroopPool(bool unlockedOnly = false)
        {
            // With the flag set, a new list holding only unlocked entries is built. Otherwise the
            // call returns whatever Military.TroopPool gives, locked units included.
            if (unlockedOnly)
            {
                List<UnitInfo> unlockedTroops = new List<UnitInfo>();
                foreach (var unit in Military.TroopPool)
                {
                    if (unit.Unlocked)
                    {
                        unlockedTroops.Add(unit);
                    }
                }
                return unlockedTroops;
            }

            return Military.TroopPool;
        }

        /// <summary>
        /// Queues a recruitment task in the KEEP district's recruiter queue, with item_type 1 and
        /// the unit id as item. The call returns before the server answers, and the caller gets no
        /// result back.
        /// </summary>
        public void RecruitUnits(int unitId, int count)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.TASK_START);

            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            json.AddField("queue_id", (int)QueueData.QueueType.RECRUITER);
            json.AddField("item_id", unitId);
            json.AddField("item_type", 1);
            json.AddField("district_id", "KEEP");
            json.AddField("amount", count);

            request.Body = json.print();
            // Success only raises TaskStarted for the recruiter queue; a failure is just logged,
            // so the UI learns nothing of it through this method.
            Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful)
            {
                if (requestSuccessful)
                {
                    TaskEvents.TriggerTaskStarted(QueueData.QueueType.RECRUITER);
                }
                else
                {
                    LogUtils.LogWarning("Military Service: Request to recruit {0} of unit {1} failed.", 
                        count, unitId);
                }
            });
        }

        /// <summary>
        /// Gets the total number of troops that are being recruited.
        /// </summary>
        /// <returns>The total number of troops that are being recruited.</returns>
        public long GetTotalTroopsRecruiting()
        {
            // Adds up ItemCount over all pending recruitment tasks in a long accumulator; an empty
            // queue gives 0.
            long totalTroopsRecruiting = 0;
            foreach (var pendingTask in _taskQueue.MilitaryRecruitment)
            {
                totalTroopsRecruiting += pendingTask.ItemCount;
            }

            return totalTroopsRecruiting;
        }

        /// <summary>
        /// Returns null when the last static model gave the KEEP district 0 virtual workers.
        /// Otherwise it gives the plain sum of every recruitment task's RemainingTime, in that
        /// field's units, with no allowance for tasks running side by side.
        /// </summary>
        public long? GetTotalRecruitmentTimeRemaining()
        {
            if (VirtualWorkers == 0)
            {
                return null;
            }

            var totalTime = 0L;
            foreach (var pendingTask in _taskQueue.MilitaryRecruitment)
            {
                totalTime += pendingTask.RemainingTime;
            }
            return totalTime;
        }

        public List<PendingTask> CurrentRecruitmentTasks()
        {
            return _taskQueue.MilitaryRecruitment;
        }

        public List<Equipment> GetEquipmentForTroop(int unitId, EquipmentType equipmentType)
        {
            return RaceSpecs["TRINITY"].GetEquipmentForTroop(unitId, equipmentType);
        }

        /// <summary>
        /// For every unlocked equipment id stored for the unit, adds the id and then follows its
        /// PreReqId chain, adding each prerequisite until -1 or an unknown id ends it. For example,
        /// unlocked 12 with prerequisite 11, whose own prerequisite is -1, yields [12, 11]. Shared
        /// prerequisites are added once per item, so duplicates can occur; a unit with no entry
        /// gives an empty list.
        /// </summary>
        public List<int> GetUnlockedEquipmentIds(int unitId)
        {
            List<int> unlockedEq = new List<int>();

            // The Military.Equipment map is keyed by the unit id's string form.
            string uid = unitId.ToString();

            if (Military.Equipment.ContainsKey(uid))
            {
                int[] eq = Military.Equipment[uid];

                foreach (int equipmentId in eq)
                {
                    unlockedEq.Add(equipmentId);

                    // add the prereqs too for easier filtering in the ui
                    Equipment equipment = GetEquipmentFromId(equipmentId);
                    while (equipment != null)
                    {
                        if (equipment.PreReqId == -1)
                        {
                            // no more prereqs
                            equipment = null;
                        }
                        else
                        {
                            unlockedEq.Add(equipment.PreReqId);
                            equipment = GetEquipmentFromId(equipment.PreReqId);
                        }
                    }
                }
            }

            return unlockedEq;
        }

        public Equipment GetEquipmentFromId(int equipmentId)
        {
            return RaceSpecs["TRINITY"].GetEquipmentFromId(equipmentId);
        }

        public List<int> GetBaseEquipmentForUnit(int unitId)
        {
            return RaceSpecs["TRINITY"].GetBaseEquipmentForUnit(unitId);
        }

        public int GetEquipmentLevelFromId(int equipmentId)
        {
            return RaceSpecs["TRINITY"].GetEquipmentLevelFromId(equipmentId);
        }

        /// <summary>
        /// Mirrors RecruitUnits, but uses the researcher queue and a fixed amount of 1 for the
        /// equipment id.
        /// </summary>
        public void ResearchEquipment(int equipmentId)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.TASK_START);

            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            json.AddField("queue_id", (int)QueueData.QueueType.RESEARCHER);
            json.AddField("item_id", equipmentId);
            json.AddField("item_type", 1);
            json.AddField("district_id", "KEEP");
            json.AddField("amount", 1);

            request.Body = json.print();

            Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful)
            {
                if (requestSuccessful)
                {
                    TaskEvents.TriggerTaskStarted(QueueData.QueueType.RESEARCHER);
                }
                else
                {
                    LogUtils.LogWarning("Military Service: Request to research equipment {0} failed.",
                                         equipmentId);
                }
            });
        }

        /// <summary>
        /// Takes the first research task with item type 1 and a matching item id, and divides its
        /// RemainingTime by 1000 with truncation: 90500 becomes 90. It then prices the result with
        /// the equipment speedup rate from Config. Throws ArgumentException when no such task is
        /// pending.
        /// </summary>
        public int GetResearchSpeedupCost(int equipmentId)
        {
            var researchQueue = GetPendingResearch();
            foreach (var researchTask in researchQueue)
            {
                if (researchTask.Itemtype != 1)
                {
                    continue;
                }
                if (researchTask.ItemId == equipmentId)
                {
                    return Utils.GetSpeedupCost((int)(researchTask.RemainingTime / 1000L),
                                                 Config.SpeedupConfig.EquipmentCost);
                }
            }
            throw new ArgumentException("Invalid equipment ID specified");
        }

        public List<PendingTask> GetPendingResearch()
        {
            return _taskQueue.Research;
        }

        /// <summary>
        /// Uses the same item-type-1 filter as GetResearchSpeedupCost, so the two agree on which
        /// tasks count as equipment research.
        /// </summary>
        public bool IsEquipmentResearching(int equipmentId)
        {
            foreach(PendingTask task in _taskQueue.Research) 
            {
                if (task.Itemtype != 1)
                {
                    continue;
                }
                if (task.ItemId == equipmentId)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// On success the caller's OnSuccess receives the unit id before UnitsDisbanded is raised.
        /// On failure OnError receives the error that Errors.FetchError looks up by the request's
        /// Uid.
        /// </summary>
        public void DisbandTroops(int unitId, int count, CallbackContainer<int> callbacks)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.MILITARY_DISBAND_TROOPS);

            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            json.AddField("unit_id", unitId);
            json.AddField("count", count);

            request.Body = json.print();
            Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful)
            {
                if (requestSuccessful)
                {
                    callbacks.OnSuccess(unitId);
                    MilitaryEvents.TriggerUnitsDisbanded();
                }
                else
                {
                    LogUtils.LogWarning("Militry Service: Request to disband {0} of unit {1} failed.", 
                        count, unitId);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        /// <summary>
        /// Wall stats scale linearly with defending troops: 30 troops at a WallsHp of 50 give 1500.
        /// Config must have arrived with the static model.
        /// </summary>
        public int GetWallHpForTroopCount(int troopCount)
        {
            return troopCount * Config.WallsHp;
        }

        public int GetWallAttackForTroopCount(int troopCount)
        {
            return troopCount * Config.WallsAttack;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a district id that has no wall entry.
        /// </summary>
        public int GetWallHp(string districtId)
        {
            WallState wall = Military.Walls[districtId];
            return GetWallHpForTroopCount(wall.TroopCount);
        }

        public int GetWallAttack(string districtId)
        {
            WallState wall = Military.Walls[districtId];
            return GetWallAttackForTroopCount(wall.TroopCount);
        }

        public WallsStatValues GetWallsStatsForTroopCount(int troopCount)
        {
            return new WallsStatValues()
            {
                AttackVal = GetWallAttackForTroopCount(troopCount),
                HPVal = GetWallHpForTroopCount(troopCount)
            };
        }

        /// <summary>
        /// Produces one entry per wall in Military.Walls, equal to what GetWallsStatsForTroopCount
        /// gives for that wall's troop count.
        /// </summary>
        public Dictionary<string, WallsStatValues> GetWallsStats()
        {
            Dictionary<string, WallsStatValues> stats = new Dictionary<string, WallsStatValues>();

            foreach (var id in Military.Walls.Keys)
            {
                WallsStatValues statsValue = new WallsStatValues();

                statsValue.AttackVal = GetWallAttack(id);
                statsValue.HPVal = GetWallHp(id);
                stats.Add(id, statsValue);
            }

            return stats;
        }

        /// <summary>
        /// Copies base stats from the current race's unit spec and sums equipment modifiers into
        /// the separate bonus fields, leaving the base values untouched. Equipment id 0 marks an
        /// empty slot and is skipped. Two items with AttackMod 2 and 3 give AttackBonus 5.
        /// </summary>
        public UnitStats GetUnitStatsWithEquipment(int unitId, List<int> assignedEquipment)
        {
            var baseUnit = CurrentRace.GetUnitSpec(unitId);

            var unitStats = new UnitStats();

            unitStats.Attack = baseUnit.BattleStats.Attack;
            unitStats.Armour = baseUnit.BattleStats.Armour;
            unitStats.RoundedTravelSpeed = baseUnit.BattleStats.RoundedTravelSpeed;
            unitStats.Carry = baseUnit.BattleStats.Carry;

            foreach (var equipmentId in assignedEquipment)
            {
                if (equipmentId == 0)
                {
                    continue;
                }
                var equipment = CurrentRace.GetEquipmentFromId(equipmentId);
                unitStats.AttackBonus += equipment.AttackMod;
                unitStats.ArmourBonus += equipment.ArmourMod;
                unitStats.CarryBonus += equipment.CarryMod;
                unitStats.SpeedBonus += equipment.SpeedMod;
            }

            return unitStats;
        }

        /// <summary>
        /// Calculate stats for an army
        /// </summary>
        /// <param name="slots">An enumeration of unit slots</param>
        /// <returns>StrongVsStats object set to all stat values caught for an arm</returns>
        public StrongVsStats GetStrongVsStats(List<UnitSlot> slots)
        {
            // Weights each unit's four strong-vs stats by its share of the army's points, then
            // rounds up. For example, 10 units at 2 points (20) and 5 units at 6 points (30) give
            // weights 0.4 and 0.6; stat values 10 and 5 then sum to 7. An empty army, or one with
            // no points, yields all zeros.
            var result = new StrongVsStats();
            // Holds the points per slot in slot order, which the second loop reads back through
            // slotIndex.
            var totalPts = new List<int>(slots.Count);
            var totalArmyCount = 0; // total points off all units in the army

            // first collect army point count and totals
            foreach (var slot in slots)
            {
                // Slots with UnitId 0 or below count as empty and contribute 0 points.
                var count = 0;
                if (slot.UnitId > 0)
                {
                    var unitSpec = GetUnitSpec(slot.UnitId);
                    count = slot.Count * unitSpec.ArmyPoints;
                }
                totalPts.Add(count);
                totalArmyCount += count;
            }

            // add total stats for all slots based on weighted percentages
            var slotIndex = 0;
            var resultTemp = new float[4];
            foreach (var slot in slots)
            {
                // The totalArmyCount check keeps the division away from zero, and slots with no
                // units add nothing.
                if (slot.UnitId > 0 && slot.Count > 0 && totalArmyCount > 0)
                {
                    var weightedPercentage = ((float)totalPts[slotIndex] / (float)totalArmyCount);
                    var unitSpec = GetUnitSpec(slot.UnitId);
                    StrongVsStats statsFromUnitSpec = StrongVsStats.FromUnitSpec(unitSpec);
                    resultTemp[0]+= (statsFromUnitSpec.stats[0] * weightedPercentage);
                    resultTemp[1] += (statsFromUnitSpec.stats[1] * weightedPercentage);
                    resultTemp[2]+= (statsFromUnitSpec.stats[2] * weightedPercentage);
                    resultTemp[3]+= (statsFromUnitSpec.stats[3] * weightedPercentage);
                }
                slotIndex++;
            }

            // After all have been summed, round the results
            for (var i = 0; i < 4; ++i)
            {
                // Rounds up, so a weighted sum of 7.2 becomes 8.
                result.stats[i] = UnityEngine.Mathf.CeilToInt(resultTemp[i]);
            }

            return result;
        }


        /// <summary>
        /// Computes fresh stats, stores new minus old in deltas, then puts the old values back into
        /// stats. The result therefore carries the old stats plus the change: old 7 and new 9
        /// return stats 7 with delta 2.
        /// </summary>
        public  StrongVsStats GetStrongVsStatsAndDeltas(List<UnitSlot> slots, StrongVsStats oldStats)
        {
            var result = GetStrongVsStats(slots);
            result.deltas[0] = result.stats[0] - oldStats.stats[0];
            result.deltas[1] = result.stats[1] - oldStats.stats[1];
            result.deltas[2] = result.stats[2] - oldStats.stats[2];
            result.deltas[3] = result.stats[3] - oldStats.stats[3];
            result.stats[0] = oldStats.stats[0];
            result.stats[1] = oldStats.stats[1];
            result.stats[2] = oldStats.stats[2];
            result.stats[3] = oldStats.stats[3];
            return result;
        }
    }
}
