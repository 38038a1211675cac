/*
 * Caches four server-pushed models, namely Districts, the wall states from Military, the
 * TaskQueue, and the static district specs. It answers questions about each district's upgrades
 * from those caches. Upgrades form a DAG stored as a map from upgrade id to its prerequisite id,
 * where a null prerequisite marks the root. Levelled upgrades share a base id followed by "_lvl_"
 * and a number. Write methods post repair, harvest and task-start requests through the Dispatcher
 * and raise DistrictEvents or TaskEvents only on success. Most queries throw until the matching
 * model has arrived, because they dereference the cached values directly.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Exceptions;
using Belvevik.Kotr.Model;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;
using Newtonsoft.Json.Linq;

namespace Belvevik.Kotr.Service
{
    public class DistrictService : GSService
    {
        /// <summary>
        /// This separator splits a level id from its base, so "GARRISON_lvl_3" splits into
        /// "GARRISON" and "3".
        /// </summary>
        private const string LVL = "_lvl_";
        /// <summary>
        /// Both ids are matched against the upper-cased input, so comparison ignores case; the wall
        /// id matches as a substring and the watchtower id only as the whole string.
        /// </summary>
        private static readonly string WATCHTOWER_UPGRADE_ID = "WATCHTOWER";
        private static readonly string WALL_PARTIAL_UPGRADE_ID = "WALL";
        
        /// <summary>
        /// These values select how GetUpgradeValue combines one modifier across completed upgrades.
        /// </summary>
        private enum ModOps { max, add };
        /// <summary>
        /// The queue is null until the first TaskQueue update, and every method that reads it
        /// depends on that update.
        /// </summary>
        private TaskQueue _taskQueue;

        public Districts Districts { get; private set; }
        /// <summary>
        /// Keyed by district id and replaced wholesale on each Military update.
        /// </summary>
        public Dictionary<string, WallState> Walls;
        private Dictionary<string, DistrictSpec> DistrictSpecs { get; set; }
        private SpeedupConfig SpeedupConfig { set ; get; }
        /// <summary>
        /// Stored as float and widened to double by GetItemsPerHour.
        /// </summary>
        private float ItemsPerHour {get; set;}

        public DistrictService(ServerContext ctx) : base(ctx)
        {
            Models.RegisterModelListener<Districts>(HandleDistrictsUpdate);
            Models.RegisterModelListener<Military>(HandleMilitaryUpdate);
            Models.RegisterModelListener<TaskQueue>(HandleTaskQueueUpdate);
            Models.RegisterModelListener<StaticModel>(HandleStaticModelUpdate);
        }
        
        public double GetItemsPerHour()
        {
            return ItemsPerHour;
        }

        private void HandleDistrictsUpdate(GSModel model)
        {
            Districts = model as Districts;
        }
        
        private void HandleMilitaryUpdate(Belvevik.Server.Api.GSModel model)
        {
            Walls = (model as Belvevik.Kotr.Model.Military).Walls;
        }

        private void HandleTaskQueueUpdate(GSModel model)
        {
            _taskQueue = model as TaskQueue;
            var settlementService = Services.GetService<SettlementService>();
            var queueData = settlementService.GetQueueData();
            // Every TaskQueue update is broadcast as a queue-updated event carrying the data that
            // SettlementService builds.
            TaskEvents.TriggerQueueUpdated(queueData);
        }

        private void HandleStaticModelUpdate(GSModel model)
        {
            var staticModel = model as StaticModel;
            // GetDistrictSpec and every spec lookup read this dictionary, so upgrade queries need
            // a StaticModel update first.
            DistrictSpecs = staticModel.DistrictSpecs;
            SpeedupConfig = staticModel.Config.SpeedupConfig;
            ItemsPerHour = staticModel.Config.ItemsPerHour;
        }
        
        #region Public methods for other things to call

        public void RepairDistrict(string districtId, string upgradeId)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.DISTRICT_REPAIR);

            var data = new JsonNode(JsonNode.Type.OBJECT);
            data.AddField("district_id", districtId);
            data.AddField("upgrade_id", upgradeId);

            request.Body = data.print();

            // Success raises DistrictRepaired with the district id; failure is only logged.
            Dispatcher.DispatchRequest(request, (requestSuccessful) =>
                {
                    if (requestSuccessful)
                    {
                        DistrictEvents.TriggerDistrictRepaired(districtId);
                    }
                    else
                    {
                        LogUtils.LogWarning("District Service: Request to repair upgrade {0} in district {1} failed.", upgradeId, districtId);
                    }
                });
        }

        public void RepairWall(string districtId)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.DISTRICT_REPAIR_WALL);

            var data = new JsonNode(JsonNode.Type.OBJECT);
            data.AddField("district_id", districtId);

			request.Body = data.print();

			// Unlike RepairDistrict, no event is raised on success; only a failure is logged.
			Dispatcher.DispatchRequest(request, (requestSuccessful) => 
                {
					if (!requestSuccessful)
					{
                        LogUtils.LogWarning("District Service: Request to repair wall in district {0} failed.", districtId);
					}
				});
        }

        public void HarvestDistricts(Dictionary<string, int> harvestingDistricts)
        {

            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.DISTRICT_HARVEST);

            JsonNode districtsData = new JsonNode(JsonNode.Type.OBJECT);
            
            // Each entry becomes one field, so {FARM: 3} produces the body {"districts": {"FARM":
            // 3}}.
            foreach (string districtId in harvestingDistricts.Keys)
            {
                districtsData.AddField(districtId, harvestingDistricts[districtId]);
            }

            JsonNode data = new JsonNode();
            data.AddField("districts", districtsData);

            request.Body = data.print();

            Dispatcher.DispatchRequest(request, (requestSuccessful) =>
            {
                if (requestSuccessful)
                {
                    // The result is read as the HarvestData model registered under this request's
                    // Uid and popped, so it is retrieved once.
                    DistrictEvents.TriggerDistrictsHarvested(Models.PopVolatileModel<HarvestData>(request.Uid));
                }
                else
                {
                    LogUtils.LogWarning("District Service: Request to harvest districts failed.");
                }
            });

        }

        public void UpgradeDistrict(string districtId, string upgradeId)
        {
            // The upgrade name is resolved to its numeric spec id before the request is built; an
            // unknown name throws ArgumentException and nothing is sent.
            int itemid = GetUpgradeId(districtId, upgradeId);
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.TASK_START);

            var data = new JsonNode(JsonNode.Type.OBJECT);
            data.AddField("queue_id", 3);
            data.AddField("item_id", itemid);
            data.AddField("item_type", 1);
            data.AddField("district_id", districtId);
            data.AddField("amount", 1);

            request.Body = data.print();

            Dispatcher.DispatchRequest(request, (requestSuccessful) =>
                {
                    if (requestSuccessful)
                    {
                        // Two events fire on success: the builder queue gains a task, and the
                        // district is told which numeric item started.
                        TaskEvents.TriggerTaskStarted(QueueData.QueueType.BUILDER);
                        DistrictEvents.TriggerUpgradeStarted(districtId, itemid);
                    } 
                    else 
                    {
                        LogUtils.LogWarning("District Service: Request to upgrade district {0} failed, Upgrade ID: {1}.", districtId, upgradeId);
                    }
                });
        }

        public Dictionary<string, int> GetWorkerCounts()
        {
            var workers = new Dictionary<string, int>();

            // Produces a new dictionary of worker counts keyed by district id.
            foreach (KeyValuePair<string, District> entry in Districts.DistrictDict)
            {
                workers[entry.Key] = entry.Value.NumWorkers;
            }

            return workers;
        }
        
        public bool IsUpgrading(string districtId)
        {
            return _taskQueue.IsUpgrading(districtId);
        }

        public IUpgradeQuery GetUpgrade(string districtId, string upgradeId)
        {
            UpgradeSpec upgradeSpec = GetUpgradeSpec(districtId, upgradeId);
            return new UpgradeQuery(upgradeId, upgradeSpec);
        }

        public List<string> GetLockedUpgrades(string districtId)
        {
            // FindDistrictById throws for an unknown district, so there is no empty result for a
            // bad id.
            Dictionary<string, UpgradeSpec> upgradeSpecs = FindDistrictById(districtId).DistrictSpec.UpgradeSpecs;
            var lockedUpgrades = new List<string>(upgradeSpecs.Count);

            foreach (KeyValuePair<string, UpgradeSpec> pair in upgradeSpecs)
            {
                // The root is never locked because its prerequisite is null.
                if (!UpgradePrereqsMet(districtId, pair.Key))
                {
                    lockedUpgrades.Add(pair.Key);
                }
            }

            return lockedUpgrades;
        }

        public List<string> GetBuiltUpgrades(string districtId, bool includeBase = true)
        {
            Dictionary<string, UpgradeSpec> upgradeSpecs = FindDistrictById(districtId).DistrictSpec.UpgradeSpecs;
            var builtUpgrades = new List<string>(upgradeSpecs.Count);

            foreach (KeyValuePair<string, UpgradeSpec> pair in upgradeSpecs)
            {
                // With includeBase false, upgrades whose prerequisite is null are skipped; this
                // covers the root and any spec id that has no DAG entry.
                if (includeBase || GetUpgradePrereq(districtId, pair.Key) != null)
                {
                    if (HasUpgrade(districtId, pair.Key))
                    {
                        builtUpgrades.Add(pair.Key);
                    }
                }
            }
            
            return builtUpgrades;
        }

        public List<string> GetDamagedUpgrades(string districtId)
        {
            District district = FindDistrictById(districtId);
            return district != null ? district.DamagedUpgrades : new List<string>();
        }


        /// <summary>
        /// Walks the DAG depth-first from id and adds each child only after its own descendants.
        /// For the chain A, then B, then C, CountCards(A) yields [C, B]. Ids containing "_lvl" are
        /// skipped unless includeLevels is set, but their descendants are still visited.
        /// </summary>
        private void CountCards(string did, string id, ref List<UpgradeQuery> cards, bool includeLevels)
        {
            List<UpgradeQuery> leaves = GetUpgradeLeaves(did, id);
            foreach (UpgradeQuery leaf in leaves)
            {
                CountCards(did, leaf.Id, ref cards, includeLevels);
                if (!leaf.Id.Contains("_lvl") || includeLevels)
                {
                    cards.Add(leaf);
                }
            }
        }

        /// <summary>
        /// Builds one path per direct child of the root. For root R whose child A leads to B and
        /// then C, the descendants [C, B] are reversed to [B, C], and then A and R are inserted in
        /// front, which gives [R, A, B, C]. Side branches under the same child are flattened into
        /// that one list.
        /// </summary>
        public List<List<UpgradeQuery>> GetUpgradeTree(string districtId)
        {
            List<List<UpgradeQuery>> upgradePaths = new List<List<UpgradeQuery>>();

            UpgradeQuery root = GetUpgradeRoot(districtId);
            List<UpgradeQuery> leaves = GetUpgradeLeaves(districtId, root.Id);
            for (int i = 0; i < leaves.Count; i++)
            {
                List<UpgradeQuery> cards = new List<UpgradeQuery>();
                CountCards(districtId, leaves[i].Id, ref cards, true);
                cards.Reverse();
                cards.Insert(0, leaves[i]);
                cards.Insert(0, root);
                upgradePaths.Add(cards);
            }
            return upgradePaths;
        }

        /// <summary>
        /// Same as GetUpgradeTree, but ids containing "_lvl" below each first child are dropped;
        /// the root and the first child are kept whatever their ids.
        /// </summary>
        public List<List<UpgradeQuery>> GetDisplayTree(string districtId)
        {
            List<List<UpgradeQuery>> upgradePaths = new List<List<UpgradeQuery>>();

            UpgradeQuery root = GetUpgradeRoot(districtId);
            List<UpgradeQuery> leaves = GetUpgradeLeaves(districtId, root.Id);
            for (int i = 0; i < leaves.Count; i++)
            {
                List<UpgradeQuery> cards = new List<UpgradeQuery>();
                CountCards(districtId, leaves[i].Id, ref cards, false);
                cards.Reverse();
                cards.Insert(0, leaves[i]);
                cards.Insert(0, root);
                upgradePaths.Add(cards);
            }
            return upgradePaths;
        }

        private UpgradeQuery GetUpgradeRoot(string districtId)
        {
            District district = FindDistrictById(districtId);
            Dictionary<string, string> upgradeDag = district.DistrictSpec.UpgradeDag;
            // The first entry with a null prerequisite, in dictionary enumeration order, is taken
            // as the root; null is returned when none exists.
            foreach (KeyValuePair<string, string> pair in upgradeDag)
            {
                //if no prereq, it's the root node
                if (pair.Value == null)
                {
                    return new UpgradeQuery(pair.Key, district.DistrictSpec.UpgradeSpecs[pair.Key]);
                }
            }
            return null;
        }

        private List<UpgradeQuery> GetUpgradeLeaves(string districtId, string upgradeId)
        {
            District district = FindDistrictById(districtId);
            var queries = new List<UpgradeQuery>();
            Dictionary<string, string> upgradeDag = district.DistrictSpec.UpgradeDag;
            foreach (KeyValuePair<string, string> pair in upgradeDag)
            {
                // Matches entries whose prerequisite is upgradeId, so these are the direct
                // children of that node.
                if (pair.Value == upgradeId)
                {
                    queries.Add(new UpgradeQuery(pair.Key, district.DistrictSpec.UpgradeSpecs[pair.Key]));
                }
            }
            return queries;
        }

        public bool IsProducer(string districtId)
        {
            return (FindDistrictById(districtId).Type == District.CONTINUOUS_PRODUCER);
        }

        public bool UpgradePrereqsMet(string districtId, string upgradeId)
        {
            District district = FindDistrictById(districtId);
            // The prerequisite is looked up twice. The check passes when it is completed or when
            // there is none; an unknown upgrade id throws from GetUpgradePrereq.
            return (district.CompletedUpgrades.Contains(GetUpgradePrereq(districtId, upgradeId)) || GetUpgradePrereq(districtId, upgradeId) == null);
        }

        public string GetUpgradePrereq(string districtId, string upgradeId)
        {
            DistrictSpec districtSpec = GetDistrictSpec(districtId);
            if (districtSpec != null)
            {
                // An id in the DAG returns its prerequisite, which may be null. An id present only
                // in UpgradeSpecs also returns null, and an id in neither throws
                // InvalidUpgradeException.
                if (districtSpec.UpgradeDag.ContainsKey(upgradeId))
                {
                    return districtSpec.UpgradeDag[upgradeId];
                }
                if (!districtSpec.UpgradeSpecs.ContainsKey(upgradeId))
                {
                    throw new InvalidUpgradeException(upgradeId);
                }
                return null;
            }
            throw new InvalidDistrictException(districtId);
        }

        public bool HasUpgrade(string districtId, string upgradeId)
        {
            return FindDistrictById(districtId).HasUpgrade(upgradeId);
        }

        public float GetUpgradeValueMax(string districtId, string modifierId)
        {
            return GetUpgradeValue(districtId, modifierId, ModOps.max);
        }

        public Dictionary<string, float> GetUpgradeMods(string districtId, string upgradeId)
        {
            return GetUpgradeSpec(districtId, upgradeId).Mods;
        }

        /// <summary>
        /// Returns the first district, in enumeration order, whose spec defines the id; null when
        /// no district does.
        /// </summary>
        public string GetDistrictIdFromUpgradeId(string upgradeId)
        {
            Dictionary<string, District> districts = Districts.DistrictDict;
            foreach (KeyValuePair<string, District> pair in districts)
            {
                if (pair.Value.DistrictSpec.UpgradeSpecs.ContainsKey(upgradeId))
                {
                    return pair.Key;
                }
            }

            return null;
        }

        public List<string> GetUpgradeAbilities(string districtId, string upgradeId)
        {
            return GetUpgradeSpec(districtId, upgradeId).Abilities;
        }

        public List<string> GetActiveUpgradeIds(string districtId)
        {
            var activeUpgrades = new List<string>(3);
            List<PendingTask> tasks = _taskQueue.GetDistrictUpgrades(districtId);
            foreach (PendingTask task in tasks)
            {
                // Each pending task's numeric ItemId is mapped back to its name; an id missing
                // from this district's specs throws ArgumentException.
                activeUpgrades.Add(GetUpgradeName(districtId, task.ItemId));
            }
            return activeUpgrades;
        }

        public string GetUpgradeName(string districtId, int id)
        {
            // A linear scan on the numeric Id; the first match in enumeration order wins.
            foreach (KeyValuePair<string, UpgradeSpec> pair in GetDistrictSpec(districtId).UpgradeSpecs)
            {
                if (pair.Value.Id == id)
                {
                    return pair.Key;
                }
            }
            throw new System.ArgumentException("Invalid upgrade ID");
        }

        private int GetUpgradeId(string districtId, string name)
        {
            foreach (KeyValuePair<string, UpgradeSpec> pair in GetDistrictSpec(districtId).UpgradeSpecs)
            {
                if (pair.Key == name)
                {
                    return pair.Value.Id;
                }
            }
            throw new System.ArgumentException("Invalid upgrade ID");
        }

        public List<PendingTask> GetActiveUpgrades(string districtId)
        {
            return _taskQueue.GetDistrictUpgrades(districtId);
        }

        public PendingTask GetActiveUpgrade(string districtId, string upgradeId)
        {
            // The task is found by numeric upgrade id alone; the district is used only to resolve
            // the name to that id.
            return _taskQueue.GetUpgradeTask(GetUpgradeId(districtId, upgradeId));
        }

        public int GetUpgradeCount(string districtId)
        {
            return FindDistrictById(districtId).DistrictSpec.UpgradeSpecs.Count;
        }

        public bool IsUpgradeLevel(string districtId, string upgradeId)
        {
            return upgradeId.Contains(LVL);
        }

        public string GetParentId(string districtId, string upgradeId)
        {
            // An id without the separator comes back whole, so "GARRISON" stays "GARRISON".
            string[] tokens = upgradeId.Split(new[] { LVL }, StringSplitOptions.None);
            return tokens[0];
        }

        public int GetLevelCount(string districtId, string upgradeId)
        {
            return GetLevels(districtId, upgradeId).Count;
        }

        public List<IUpgradeQuery> GetLevels(string districtId, string upgradeId)
        {
            // The list always starts with upgradeId's own entry, so it is never empty. For
            // "GARRISON", every DAG key starting with "GARRISON_lvl_" is added after it, and
            // sorting gives GARRISON, GARRISON_lvl_1, up to lvl_9, then lvl_10.
            List<IUpgradeQuery> levels = new List<IUpgradeQuery>() { GetUpgrade(districtId, upgradeId) };
            DistrictSpec districtSpec = GetDistrictSpec(districtId);
            if (districtSpec != null)
            {
                foreach (string level in districtSpec.UpgradeDag.Keys)
                {
                    if (level.StartsWith(GetParentId(districtId, upgradeId) + LVL))
                    {
                        levels.Add(GetUpgrade(districtId, level));
                    }
                }
            }
            //force sorting by id, because we need for this list to be in order of 1, 2, 3, etc. (shorter ids first, so lvl_10 follows lvl_9)
            levels.Sort(delegate (IUpgradeQuery q1, IUpgradeQuery q2)
            {
                return q1.Id.Length != q2.Id.Length ? q1.Id.Length.CompareTo(q2.Id.Length) : q1.Id.CompareTo(q2.Id);
            });
            return levels;
        }

        public int GetCurrentLevel(string districtId, string upgradeId)
        {
            DistrictSpec districtSpec = GetDistrictSpec(districtId);
            int currentLevel = 0;
            if (districtSpec != null)
            {
                foreach (string level in districtSpec.UpgradeDag.Keys)
                {
                    // The prefix here lacks the separator, so the built base itself counts. If
                    // GARRISON, GARRISON_lvl_1 and GARRISON_lvl_2 are built, the result is 3.
                    if (level.StartsWith(GetParentId(districtId, upgradeId)) && HasUpgrade(districtId, level))
                    {
                        currentLevel++;
                    }
                }
            }
            return currentLevel;
        }

        /*
         * Takes an upgrade ID and returns the ID of the root level for that upgrade (e.g. MIL_ACAD_lvl_1 becomes MIL_ACAD).
         */
        public string GetRootLevelId(string upgradeId)
        {
            // The upgrade is first looked up in whichever district defines it, which makes
            // GetUpgrade throw for an id no district spec contains, before the separator split.
            string[] tokens = GetUpgrade(GetDistrictIdFromUpgradeId(upgradeId), upgradeId).Id.Split(new[] { LVL }, StringSplitOptions.None);
            return tokens[0];
        }

        /*
         * Example: If GARRISON_lvl_1 through GARRISON_lvl_3 are completed, GetLatestUpgradableLevel() is capable of passing a string for 
         * GARRISON_lvl_4:since the player hasn't completed that one yet, (s)he can upgrade to level 4. Level IDs must be in ascending order for this
         * to work - barring that, we'll simply return the last level we find, which represents the highest level, e.g. GARRISON_lvl_50.
         */
        public IUpgradeQuery GetLatestUpgradableLevel(string districtId, string upgradeId)
        {
            List<IUpgradeQuery> upgradeLevels = GetLevels(districtId, upgradeId);

            foreach (IUpgradeQuery level in upgradeLevels)
            {
                if (!HasUpgrade(districtId, level.Id))
                {
                    return level;
                }
            }

            // Reached when every level is built; the list is non-empty because GetLevels always
            // includes the given upgrade.
            return upgradeLevels[upgradeLevels.Count - 1];
        }

        public bool IsWallOnline(string districtId)
        {
            // The Dictionary indexer throws KeyNotFoundException for a district missing from
            // Walls.
            return Walls[districtId].Online;
        }
        public int GetCivicWorkerEfficiency()
        {
            // Takes the largest completed CIVIC modifier as a fraction and converts it to a whole
            // percent, so 0.25 gives 25; with no such modifier it gives 0.
            return (int)Math.Round((GetUpgradeValueMax("CIVIC", "global_worker_efficiency_pct") * 100));
        }

        public bool IsFinalUpgrade(string districtId, string upgradeId)
        {
            // The first DAG entry whose prerequisite is upgradeId is taken as the next step.
            string nextLevel = GetNextUpgradeId(GetDistrictSpec(districtId).UpgradeDag, upgradeId);
            if (string.IsNullOrEmpty(nextLevel))
                return true;
            // The upgrade is final when that next step has a different base. GARRISON_lvl_3
            // followed by GARRISON_lvl_4 is not final, but followed by SMITHY it is.
            return (GetRootLevelId(upgradeId) != GetParentId(districtId, nextLevel));
        }

        public static bool IsWallUpgradeStatic(string upgradeId)
        {
            return upgradeId.ToUpperInvariant().Contains(WALL_PARTIAL_UPGRADE_ID);
        }

        public static bool IsWatchtowerUpgradeStatic(string upgradeId)
        {
            return upgradeId.ToUpperInvariant().Equals(WATCHTOWER_UPGRADE_ID);
        }

        private string GetNextUpgradeId(Dictionary<string, string> upgradeDag, string upgradeId)
        {
            foreach (KeyValuePair<string, string> upgradeLink in upgradeDag)
            {
                string upgrade = upgradeLink.Key;
                string prereq = upgradeLink.Value;

                // Calling Equals on upgradeId means null prerequisites (root entries) never match.
                if (upgradeId.Equals(prereq))
                    return upgrade;
            }
            return null;
        }

        #endregion Public methods for other things to call

        #region API Helpers

        private float GetUpgradeValue(string districtId, string modifierId, ModOps op)
        {
            float value = 0;
            // Only completed upgrades contribute; the spec indexer throws KeyNotFoundException if
            // a completed id is missing from the district spec.
            foreach (string upgradeId in FindDistrictById(districtId).CompletedUpgrades)
            {
                UpgradeSpec upgradeSpec = GetDistrictSpec(districtId).UpgradeSpecs[upgradeId];
                float mod = upgradeSpec.GetMod(modifierId);
                // Zero modifiers are skipped. With max starting at 0, mods of 0.1 and 0.25 give
                // 0.25, and a district with only negative mods gives 0.
                if (mod != 0)
                {
                    switch (op)
                    {
                        case ModOps.max:
                            value = Math.Max(value, mod);
                            break;
                        case ModOps.add:
                            value += mod;
                            break;
                    }
                }
            }
            return value;
        }

        private UpgradeSpec GetUpgradeSpec(string districtId, string upgradeId)
        {
            DistrictSpec districtSpec = GetDistrictSpec(districtId);
            // An unknown district and an unknown upgrade raise different exceptions, so callers
            // can tell which id was wrong.
            if (districtSpec != null)
            {
                if (districtSpec.UpgradeSpecs.ContainsKey(upgradeId))
                {
                    return districtSpec.UpgradeSpecs[upgradeId];
                }
                throw new InvalidUpgradeException(upgradeId);
            }
            throw new InvalidDistrictException(districtId);
        }

        private DistrictSpec GetDistrictSpec(string districtId)
        {
            // Returns null for an unknown id; callers either turn that into
            // InvalidDistrictException or skip their lookup.
            return DistrictSpecs.ContainsKey(districtId) ? DistrictSpecs[districtId] : null;
        }

        private District FindDistrictById(string districtId)
        {
            // The three checks run in order: a null id, then an unpopulated district dictionary,
            // then an id the dictionary lacks; each one throws its own exception type.
            if (districtId == null)
                throw new ArgumentNullException("districtId must be specified when trying to find a district by ID!");

            Dictionary<string, District> districts = Districts.DistrictDict;
            if (districts == null)
                throw new InvalidOperationException("The model has not been populated with district information yet.");

            if (!districts.ContainsKey(districtId))
                throw new InvalidDistrictException(districtId);

            return districts[districtId];
        }

        #endregion API Helpers
    }
}
