/*
 * Keeps a client-side view of the player's commanders, assembled from the Military,
 * PlayerInventory, PendingBattles and static models, and sends the commander-related game server
 * requests. Each time the three listened-for models finish parsing, HandleMilitaryParseComplete
 * does several things in order: it empties every cache, compares the old Military with the new
 * one, reloads the race spec and speedup config, notifies the registered listener about commanders
 * that changed, and schedules syncs for returning commanders. GetCommander builds a CommanderData
 * per id on first request and memoizes it, and the state-filtered getters memoize lists built on
 * top of it. As a result, every lookup reflects the last parse until the next one completes. The
 * request methods build a JSON body, dispatch it, and report through events, log warnings or
 * CallbackContainer callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;

namespace Belvevik.Kotr.Service
{
    /// <summary>
    /// GetCommander, GetAllCommanders, GetCommanderLevels and CalcArmyPointsUsed read _raceSpec,
    /// _military and the stored inventory and battle models directly. They therefore expect those
    /// models to have arrived and at least one parse completion to have run.
    /// </summary>
    public class CommanderService : GSService   
    {
        /// <summary>
        /// Replaced only in HandleMilitaryParseComplete, and only after the old value has been
        /// compared with the new one. While it is null, the roster getters return empty lists.
        /// </summary>
        private Military _military;
        private PlayerInventory _playerInventory;
        private PendingBattles _pendingBattles;
        private RaceSpec _raceSpec;
        /// <summary>
        /// Keyed by commander id as a decimal string. It is copied from the inventory at parse
        /// completion and keeps its previous value if no inventory has been received.
        /// </summary>
        private Dictionary<string, LootSlots> _commanderLootSlots;
        private SpeedupConfig _speedupConfig;
        /// <summary>
        /// Multicast delegate, null while nothing is registered; it is invoked after parse
        /// completion and after a local heal.
        /// </summary>
        private OnCommanderUpdate _onCommanderUpdate;

        // Building the commander data is expensive, therefore it is wise to cache the commander data as we need it
        private readonly Dictionary<int, CommanderData> _cachedCommanderData = new Dictionary<int, CommanderData>();

        // These are cached due to the fact that we to display every single commander's route on the world map and we call every frame, this
        // minimizes the amount of calls we make to the commander service
        private Dictionary<bool, List<int>> _cachedAttackingCommanderIds = new Dictionary<bool, List<int>>();
        /// <summary>
        /// Like the attacking cache above and the two below, this is keyed by the appendState flag,
        /// so the plain id list and the path-hash list are cached separately. Each list is built on
        /// first request and dropped at parse completion, and callers receive the cached list
        /// instance itself.
        /// </summary>
        private Dictionary<bool, List<int>> _cachedTravellingCommanderIds = new Dictionary<bool, List<int>>();
        private Dictionary<bool, List<int>> _cachedGatheringCommanderIds = new Dictionary<bool, List<int>>();
        private Dictionary<bool, List<int>> _cachedReturningCommanderIds = new Dictionary<bool, List<int>>();
        /// <summary>
        /// Keyed by state. The four id caches are derived from these lists, so both kinds are
        /// cleared together at parse completion.
        /// </summary>
        private Dictionary<CommanderState, List<CommanderData>> _cachedRosteredStateCommanders = new Dictionary<CommanderState, List<CommanderData>>();

        // We cache this to reduce the calls to the server style retrieve info calls dictionary - userId:commanderId -> info
        private Dictionary<string, CommanderInfoModel> _commanderInfoCache;

        /// <summary>
        /// The model listeners only store the latest model. The parse completion listener calls
        /// HandleMilitaryParseComplete once Military, PlayerInventory and PendingBattles have all
        /// been parsed.
        /// </summary>
        public CommanderService(ServerContext ctx) : base(ctx)
        {
            _onCommanderUpdate = null;
            // 100 is only the starting capacity, not a limit on entries.
            _commanderInfoCache = new Dictionary<string, CommanderInfoModel>(100);

            /// LISTEN for player's inventory updates
            ctx.Api.Models.RegisterModelListener<PlayerInventory>(InventoryUpdateHandler);

            /// LISTEN for pending battles updates
            ctx.Api.Models.RegisterModelListener<PendingBattles>(PendingBattleUpdateHandler);

            // NOTE: You must register your parse listener from your GSService constructor
            // LISTEN for when all listened for model types have been parsed and are ready for use
            Dispatcher.RegisterParseCompletionListener(new RequestDispatcher.ParseCompletionListener
            {
                TypesToListenFor = new List<System.Type>
                {
                    typeof(Military),
                    typeof(PlayerInventory),
                    typeof(PendingBattles),
                },
                Callback = HandleMilitaryParseComplete,
            });
        }

        private void InventoryUpdateHandler(GSModel model)
        {
            // The as cast leaves null if the model is of another type. GetCommander reads
            // CommanderInventories from this, and parse completion copies its loot slots.
            _playerInventory = model as PlayerInventory;
        }

        private void PendingBattleUpdateHandler(GSModel model)
        {
            // GetCommander asks this model for the commander's pending battle when building data.
            _pendingBattles = model as PendingBattles;
        }

        private void HandleMilitaryParseComplete()
        {
            // Clearing first makes every previously returned CommanderData and list stale; the
            // next request rebuilds them from the new models.
            _cachedCommanderData.Clear();
            _cachedRosteredStateCommanders.Clear();
            _cachedAttackingCommanderIds.Clear();
            _cachedGatheringCommanderIds.Clear();
            _cachedReturningCommanderIds.Clear();
            _cachedTravellingCommanderIds.Clear();

            // Without an inventory, the loot slots from the previous parse stay in place.
            if (_playerInventory != null)
            {
                _commanderLootSlots = _playerInventory.CommanderLootSlots;
            }

            Military fetchedMilitary = Models.FetchModel<Military>();
            // Must run before _military is replaced, because it compares the old commanders with
            // the new ones. On the first parse there is no old Military, so the list is empty and
            // no listener is called.
            List<Commander> updatedCommanders = GetUpdatedCommanders(fetchedMilitary);
            _military = fetchedMilitary;

            StaticModel staticModel = Models.FetchModel<StaticModel>();
            // Assigned before the listener loop, because GetCommander builds the fresh data from
            // these values.
            _raceSpec = staticModel.GetTrinitySpec();
            _speedupConfig = staticModel.Config.SpeedupConfig;

            // update any commander model trackers
            if (_onCommanderUpdate != null)
            {
                // The caches were cleared above, so each GetCommander call here builds new data
                // from the updated models.
                foreach (Commander commander in updatedCommanders)
                {
                    _onCommanderUpdate(GetCommander(commander.Id));
                }
            }

            // Runs last so that the returning commanders it reads come from the new Military.
            ScheduleSyncs();
        }

        /// <summary>
        /// A slot counts as occupied only when it is not IsEmpty and holds a positive id. With no
        /// Military the roster is empty, so this returns true.
        /// </summary>
        public bool IsRosterEmpty()
        {
            List<CommanderRosterSlot> roster = GetCommanderRoster();
            foreach (var rosterSlot in roster)
            {
                if (!rosterSlot.IsEmpty && rosterSlot.CommanderId > 0)
                    return false;
            }
            return true;
        }

        public List<CommanderLevel> GetCommanderLevels()
        {
            // The order of this list matters, because GetRequiredLevelToCommandTroop returns the
            // first level that matches.
            return _raceSpec.CommanderLevels.Levels;
        }

        public CommanderData GetCommander(int id)
        {
            // A cache hit returns the same instance every time, so in-place changes such as those
            // made by SetCommanderAsHealed are seen by every holder until parse completion clears
            // the cache.
            if (_cachedCommanderData.ContainsKey(id))
            {
                CommanderData cachedData = _cachedCommanderData[id];
                return cachedData;
            }

            CommanderSpec spec = GetCommanderSpec(id);
            if (spec == null)
            {
                // Only ids missing from the race spec throw. An id present in the spec but absent
                // from Military still yields data, with a null commander, roster slot and
                // conquered tile.
                throw new System.ArgumentException("Invalid commander id, spec not found. ID:" + id);
            }

            Commander commander = null;
            CommanderRosterSlot rosterSlot = null;
            Belvevik.Kotr.Model.WorldMap.ConquerableTileData conquerableTile = null;
            // The loop does not break, so if an id appeared more than once the last match would be
            // used.
            foreach (Commander curCommander in _military.Commanders)
            {
                if (curCommander.Id == id)
                {
                    commander = curCommander;
                    rosterSlot = GetCommanderRosterSlot(curCommander.Id);
                    conquerableTile = curCommander.ConquerableTile;
                }
            }

            BuffService buffService = KotrContext.Instance.ServerContext.Api.Services.GetService<BuffService>();
            // Buffs, battle, district, loot tier and equipment are read once here, so later
            // changes appear only after the cache is rebuilt.
            CommanderData data = new CommanderData(this._raceSpec, this._speedupConfig, spec, commander, rosterSlot, _military.Equipment, buffService.GetCommanderBuffInfos(id, BuffAppliesTypes.USER));
            data.ConqueredTile = conquerableTile;
            data.PendingBattle = _pendingBattles.GetBattleForCommander(id);

            DefenseService defenseService = KotrContext.Instance.ServerContext.Api.Services.GetService<DefenseService>();
            data.DefendingDistrict = defenseService.GetDefendingDistrictId(id);
            
            // Set commander loot tier.
            if (commander != null && _commanderLootSlots.ContainsKey("" + commander.Id))
            {
                data.LootTier = _commanderLootSlots["" + commander.Id].LootTier;
            }

            string key = id.ToString();
            // Inventories use the same decimal-string key form as the loot slots.
            if (_playerInventory.CommanderInventories.ContainsKey(key))
            {
                data.CommanderEquipment = _playerInventory.CommanderInventories[key].Slots;
            }

            // Stored so that later calls with this id return this exact object.
            _cachedCommanderData.Add(id, data);
            return data;
        }

        private IEnumerator SetCommanderAsHealedImpl(CommanderData data)
        {
            // Yielding null suspends the coroutine once, so the sync and the listener call run on
            // a later resume, after SetCommanderAsHealed has returned.
            yield return null;
            var gameService = Services.GetService<GameService>();
            // A sync is scheduled so that the server state follows the change made locally.
            gameService.ScheduleSync();

            // update any commander model trackers
            if (_onCommanderUpdate != null)
            {
                _onCommanderUpdate(data);
            }
        }

        // This method does a locally cached heal operation, this does not make a call to the server
        public void SetCommanderAsHealed(int commanderId)
        {
            // Unknown ids throw ArgumentException through GetCommander.
            CommanderData data = GetCommander(commanderId);
            // If the commander is not healing, nothing is changed and no listener is called.
            if (!data.Commander.IsHealing)
                return;

            // These changes land on the cached CommanderData's commander, so every holder sees it
            // healed until the next parse completion rebuilds the data from the server models.
            data.Commander.IsHealing = false;
            data.Commander.IsInjured = false;
            foreach (var slot in data.Commander.Army.TroopSlots)
            {
                slot.SetHealed();
            }

            // The sync and the listener notification are deferred to the coroutine.
            KotrContext.Instance.CoroutineStarter.StartCoroutine(SetCommanderAsHealedImpl(data));
        }

        public List<CommanderRosterSlot> GetCommanderRoster()
        {
            // Before the first parse completion, callers get a fresh empty list.
            if (_military == null)
                return new List<CommanderRosterSlot>();

            return _military.CommanderRoster;
        }

        public bool CommanderIsRostered(int commanderId)
        {
            // True whenever any slot carries this id, whether or not the slot is marked IsEmpty.
            return (GetCommanderRosterSlot(commanderId) != null);
        }

        public CommanderRosterSlot GetCommanderRosterSlot(int commanderId)
        {
            // Linear scan that returns the first slot whose CommanderId matches, or null.
            List<CommanderRosterSlot> roster = GetCommanderRoster();
            foreach (var rosterSlot in roster)
            {
                if (rosterSlot.CommanderId == commanderId)
                    return rosterSlot;
            }
            return null;
        }

        public List<CommanderData> GetAllCommanders(CommanderSpec.Platform platform = CommanderSpec.Platform.ALL)
        {
            List<CommanderData> commanders = new List<CommanderData>();
            // Produces one entry per spec, in race spec order, including commanders Military does
            // not hold. It builds and caches data for each one.
            foreach (var spec in _raceSpec.CommanderSpecs)
            {
                CommanderData commander = GetCommander(spec.Id);
                commanders.Add(commander);
            }
            return commanders;
        }

        public List<int> GetRosteredAttackingCommandersIds(bool appendState)
        {
            // Cache hits skip the roster walk, which matters because these lists are requested
            // continually for the map routes.
            if (_cachedAttackingCommanderIds.ContainsKey(appendState))
            {
                return _cachedAttackingCommanderIds[appendState];
            }
            else
            {
                List<int> commanders = GetRosteredCommanderIdsByState(CommanderState.ATTACKING, appendState);
                _cachedAttackingCommanderIds.Add(appendState, commanders);
                return commanders;
            }
        }

        public List<int> GetRosteredTravellingCommandersIds(bool appendState)
        {
            if (_cachedTravellingCommanderIds.ContainsKey(appendState))
            {
                return _cachedTravellingCommanderIds[appendState];
            }
            else
            {
                List<int> commanders = GetRosteredCommanderIdsByState(CommanderState.TRAVELLING, appendState);
                _cachedTravellingCommanderIds.Add(appendState, commanders);
                return commanders;
            }
        }

        public List<int> GetRosteredGatheringCommandersIds(bool appendState)
        {
            if (_cachedGatheringCommanderIds.ContainsKey(appendState))
            {
                return _cachedGatheringCommanderIds[appendState];
            }
            else
            {
                List<int> commanders = GetRosteredCommanderIdsByState(CommanderState.GATHERING, appendState);
                _cachedGatheringCommanderIds.Add(appendState, commanders);
                return commanders;
            }
        }

        public List<int> GetRosteredReturningCommandersIds(bool appendState)
        {
            if (_cachedReturningCommanderIds.ContainsKey(appendState))
            {
                return _cachedReturningCommanderIds[appendState];
            }
            else
            {
                List<int> commanders = GetRosteredCommanderIdsByState(CommanderState.RETURNING, appendState);
                _cachedReturningCommanderIds.Add(appendState, commanders);
                return commanders;
            }
        }

        public List<CommanderData> GetRosteredCommandersByState(CommanderState state)
        {
            if (_cachedRosteredStateCommanders.ContainsKey(state))
            {
                return _cachedRosteredStateCommanders[state];
            }
            else
            {
                // Built in Military.Commanders order from rostered commanders only. When there is
                // no Military, an empty list is cached and returned until the next parse
                // completion.
                List<CommanderData> commandersInState = new List<CommanderData>();
                if (_military != null)
                {
                    foreach (Commander commander in _military.Commanders)
                    {
                        // CommanderIsRostered rescans the roster for each commander, so this loop
                        // costs roughly commanders × roster slots.
                        if (commander.State == state && CommanderIsRostered(commander.Id))
                        {
                            commandersInState.Add(GetCommander(commander.Id));
                        }
                    }
                }

                _cachedRosteredStateCommanders.Add(state, commandersInState);
                return commandersInState;
            }
        }

        public static int GetPathHash(int commanderId, CommanderState state)
        {
            return GetPathHash(commanderId, (int)state);
        }

        public static int GetPathHash(int commanderId, int state)
        {
            // Example: state value 3 and commander 42 give 3042. For ids from 0 to 999, the id can
            // be recovered as hash % 1000 and the state as hash / 1000.
            return state * 1000 + commanderId;
        }

        // from the commanders in the rostered array, find all of the commanders in out state and extraxt
        // a list of them and return their ids
        private List<int> GetRosteredCommanderIdsByState(CommanderState state, bool appendState = false)
        {
            // With appendState set, the list holds path hashes instead of raw ids.
            List<int> ids = new List<int>();
            List<CommanderData> commanders = GetRosteredCommandersByState(state);
            foreach (var commander in commanders)
            {
                if (appendState)
                {
                    ids.Add(GetPathHash(commander.Id, state));
                }
                else
                {
                    ids.Add(commander.Id);
                }
            }

            return ids;
        }

        /* unlock and approve server changes for unlock commander */
        public void UnlockCommander(int commanderId, Belvevik.Kotr.Utility.CallbackContainer<int> callbacks)
        {
            // The body is {"commander_id": id}.
            var req = GetSimpleCommanderRequest(commanderId, GameServerEndpoints.COMMANDER_UNLOCK);
            this.Dispatcher.DispatchRequest(req,
            delegate (bool requestSuccessful) {
                if (requestSuccessful)
                {
                    // The unlock event is raised before the caller's success callback.
                    Belvevik.Kotr.Events.Server.CommanderEvents.TriggerCommanderUnlocked(commanderId);
                    callbacks.OnSuccess(commanderId);
                }
                else
                {
                    LogUtils.LogWarning("Commander Service: Request to unlock commander {0} failed.", commanderId);
                    // The error passed to the caller is looked up by the request's uid.
                    callbacks.OnError(Errors.FetchError(req.Uid));
                }
            });
        }

        public void DeactivateCommander(int commanderId, Belvevik.Kotr.Utility.CallbackContainer<int> callbacks)
        {
            PostRequest request = this.Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.COMMANDER_DEACTIVATE);
            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            JsonNode commanderIds = JsonNode.arr;
            commanderIds.Add(new JsonNode(commanderId));
            // The id is sent inside a one-element commander_ids array, together with defensive set
            // to false.
            json.AddField("commander_ids", commanderIds);
            json.AddField("defensive", false);
            request.Body = json.print();
            this.Dispatcher.DispatchRequest(request,
            delegate (bool requestSuccessful) {
                if (requestSuccessful)
                {
                    // Here the success callback runs before the event, the reverse of the order in
                    // UnlockCommander.
                    callbacks.OnSuccess(commanderId);
                    Belvevik.Kotr.Events.Server.CommanderEvents.TriggerCommanderDeactivated(commanderId);
                }
                else
                {
                    LogUtils.LogWarning("Commander Service: Request to deactivate commander {0} failed.", commanderId);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        public void ActivateCommander(int id, int rosterIdx, Belvevik.Kotr.Utility.CallbackContainer<int> callbacks)
        {
            PostRequest request = this.Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.COMMANDER_ACTIVATE);
            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            json.AddField("commander_id", id);
            // rosterIdx is sent as slot_idx, with defensive set to false.
            json.AddField("slot_idx", rosterIdx);
            json.AddField("defensive", false);
            request.Body = json.print();
            this.Dispatcher.DispatchRequest(request,
            delegate (bool requestSuccessful) {
                if (requestSuccessful)
                {
                    callbacks.OnSuccess(id);
                    Belvevik.Kotr.Events.Server.CommanderEvents.TriggerCommanderActivated(id);
                }
                else
                {
                    LogUtils.LogWarning("Commander Service: Request to activate commander {0}  at index {1} failed.", id, rosterIdx);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        public void HealCommander(int commanderId)
        {
            // Fire-and-forget: the caller gets no callback, only the healed event on success or a
            // warning on failure.
            var req = GetSimpleCommanderRequest(commanderId, GameServerEndpoints.COMMANDER_HEAL);
            this.Dispatcher.DispatchRequest(req,
            delegate (bool requestSuccessful) {
                if (requestSuccessful)
                {
                    Belvevik.Kotr.Events.Server.CommanderEvents.TriggerArmyHealed();
                }
                else
                {
                    LogUtils.LogWarning("Commander Service: Request to heal commander {0} failed.", commanderId);
                }
            });
        }

        public void SpeedupHealCommander(int commanderId, int cost, SPEEDUP_CURRENCY currency = SPEEDUP_CURRENCY.GOLD)
        {
            var req = this.Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.COMMANDER_SPEEDUP_HEAL);
            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            json.AddField("commander_id", commanderId);
            json.AddField("cost", cost);

            // Any currency other than GOLD is sent as "silver".
            if (currency == SPEEDUP_CURRENCY.GOLD)
                json.AddField("currency", "gold");
            else
                json.AddField("currency", "silver");

            req.Body = json.print();
            this.Dispatcher.DispatchRequest(req,
            delegate (bool requestSuccessful) {
                if (requestSuccessful)
                {
                    Belvevik.Kotr.Events.Server.CommanderEvents.TriggerArmySpeedupHealed();
                }
                else
                {
                    LogUtils.LogWarning("Commander Service: Request to speedup heal for commander {0}.", commanderId);
                }
            });
        }

        public void RecallCommander(int commanderId)
        {
            var req = GetSimpleCommanderRequest(commanderId, GameServerEndpoints.COMMANDER_RECALL);
            this.Dispatcher.DispatchRequest(req,
            delegate (bool requestSuccessful) {
                if (requestSuccessful)
                {
                    Belvevik.Kotr.Events.Server.CommanderEvents.TriggerCommanderRecalled();
                }
                else
                {
                    LogUtils.LogWarning("Commander Service: Request to recall commander {0} failed.", commanderId);
                }
            });
        }

        public void BuyCommanderXp(int commanderId)
        {
            var req = GetSimpleCommanderRequest(commanderId, GameServerEndpoints.COMMANDER_BUY_XP);
            this.Dispatcher.DispatchRequest(req,
            delegate (bool requestSuccessful) {
                if (!requestSuccessful)
                {
                    LogUtils.LogWarning("Commander Service: Request to buy XP for commander {0} failed.", commanderId);
                }
            });
        }

        /// <summary>
        /// Builds a POST to the given path with the body {"commander_id": n}. The caller is
        /// responsible for dispatching it.
        /// </summary>
        private PostRequest GetSimpleCommanderRequest(int commanderId, string path)
        {
            PostRequest request = this.Dispatcher.GetDefaultGameServerRequest(path);
            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            json.AddField("commander_id", commanderId);
            request.Body = json.print();

            return request;
        }

        public int CalcArmyPointsUsed(List<UnitSlot> slots)
        {
            int usedArmyPoints = 0;
            foreach (var slot in slots)
            {
                // Slots with UnitId 0 or below are skipped. For example, 10 units costing 5 army
                // points each plus one empty slot give 50.
                if (slot.UnitId > 0)
                {
                    UnitSpec unitSpec = _raceSpec.GetUnitSpec(slot.UnitId);
                    usedArmyPoints += (unitSpec.ArmyPoints * slot.Count);
                }
            }
            return usedArmyPoints;
        }

        public void UpdateArmySlots(int commanderId, List<UnitSlot> slots)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.COMMANDER_UPDATE_SQUAD);
            
            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            // The commander id is sent as squad_id. Every slot, including empty ones, goes into
            // the troops array.
            json.AddField("squad_id", commanderId);

            JsonNode troopsArr = JsonNode.arr;
            json.AddField("troops", troopsArr);

            foreach (var slot in slots)
            {
                JsonNode slotJson = JsonNode.obj;
                slotJson.AddField("unit_id", slot.UnitId);
                slotJson.AddField("count", slot.Count);
                troopsArr.Add(slotJson);
            }

            request.Body = json.print();
            this.Dispatcher.DispatchRequest(request,
            delegate(bool requestSuccessful) {
                if (requestSuccessful)
                {
                    Belvevik.Kotr.Events.Server.CommanderEvents.TriggerArmyUpdated();
                }
                else
                {
                    LogUtils.LogWarning("Commander Service: Request to update squad for commander {0}.", commanderId);
                }
            });
        }

        public CommanderHealingCost GetHealingCost(int commanderId)
        {
            // Unknown ids throw through GetCommander.
            CommanderData data = GetCommander(commanderId);
            return data.Commander.HealingCost;
        }

        public List<CommanderData> GetAllRosteredCommanderData()
        {
            // Returned in roster slot order, with the same occupancy test as IsRosterEmpty.
            List<CommanderData> rosteredComanders = new List<CommanderData>();
            List<CommanderRosterSlot> roster = GetCommanderRoster();
            foreach (CommanderRosterSlot rosterSlot in roster)
            {
                if (!rosterSlot.IsEmpty && rosterSlot.CommanderId > 0)
                {
                    rosteredComanders.Add(GetCommander(rosterSlot.CommanderId));
                }
            }
            return rosteredComanders;
        }

        public void RegisterCommanderListener(OnCommanderUpdate listener)
        {
            // Removing first (which does nothing if the listener is absent) leaves exactly one
            // copy of the listener registered.
            _onCommanderUpdate -= listener; // just in case to avoid multiple listener registerrationd
            _onCommanderUpdate += listener;
        }

        public void UnRegisterCommanderListener(OnCommanderUpdate listener)
        {
            _onCommanderUpdate -= listener;
        }

        public CommanderLevel GetRequiredLevelToCommandTroop(int unitId)
        {
            CommanderLevel requiredLevel = null;
            List<CommanderLevel> commanderLevels = GetCommanderLevels();
            // Returns the first level, in list order, whose TroopRestrictions contain the unit, or
            // null if none does.
            foreach (var commanderLevel in commanderLevels)
            {
                if (commanderLevel.TroopRestrictions.Contains(unitId))
                {
                    requiredLevel = commanderLevel;
                    break;
                }
            }
            return requiredLevel;
        }

        public void InsureCommanderStreak(int commanderId, Belvevik.Kotr.Utility.CallbackContainer<int> callbacks)
        {
            PostRequest request = this.Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.COMMANDER_INSURE_KILLSTREAK);
            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            json.AddField("commander_id", commanderId);
            request.Body = json.print();
            // On failure, no warning is logged and no event is raised; only OnError is called.
            this.Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful) {
                if (requestSuccessful)
                {
                    callbacks.OnSuccess(commanderId);
                }
                else
                {
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        public void GetCommanderInfo(string userId, int commanderId, Belvevik.Kotr.Utility.CallbackContainer<CommanderMapData> callbacks)
        {
            // For example, user "u1" and commander 7 give the key "u1:7".
            string cacheKey = string.Format("{0}:{1}", userId, commanderId);

            // If the commander exists within the dictinoary as part of the cache
            // Then we return our cached instead of issuing a new request.
            CommanderInfoModel info = null;
            if (_commanderInfoCache.ContainsKey(cacheKey))
            {
                // A cached entry is used only while TravelTimeRemaining is positive. Otherwise
                // execution falls through to a fresh server request.
                info = _commanderInfoCache[cacheKey];

                // If we're still marching steel to our destination...
                if (info.TravelTimeRemaining > 0)
                {
                    // Return the commander that we have.
                    CommanderLoaded(info, callbacks);
                    return;
                }
            }

            PostRequest request = this.Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.COMMANDER_GET_BREAKDOWN);
            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            json.AddField("user_id", userId);
            json.AddField("commander_id", commanderId);
            request.Body = json.print();
            this.Dispatcher.DispatchRequest(request, delegate (bool requestSuccessful)
            {
                if (requestSuccessful)
                {
                    // The response model is popped by the request's uid and converted through
                    // CommanderLoaded.
                    CommanderLoaded(Models.PopVolatileModel<CommanderInfoModel>(request.Uid), callbacks);
                }
                else
                {
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        private void CommanderLoaded(CommanderInfoModel commander, CallbackContainer<CommanderMapData> callbacks)
        {
            CommanderMapData commanderMapData = new CommanderMapData(commander);
            IInfoAggregatorService infoAggregator = Services.GetService<InfoAggregratorService>();
            BuffService buffService = KotrContext.Instance.ServerContext.Api.Services.GetService<BuffService>();

            // OnSuccess runs inside this callback, so the caller hears back only after the kingdom
            // and alliance info has arrived.
            infoAggregator.GetAggregatePlayerInfo(commander.UserId, (userId, kInfo, aInfo) =>
            {
                commanderMapData.Kingdom = kInfo;
                commanderMapData.Alliance = aInfo;

                // Shrine buffs are attached only for a conquerable, non-resource target. For such
                // a tile, the descriptor is read as a ShrineTileDescriptor to obtain the buff
                // group id.
                if (commanderMapData.TargetTile != null && commanderMapData.TargetTile.IsConquerable()
                    && commanderMapData.TargetTile.ConquerableTileData.Type != ConquerableType.Resource)
                {
                    ShrineTileDescriptor descriptor = commanderMapData.TargetTile.ConquerableTileData.GetConquerableTileDescriptor<ShrineTileDescriptor>();
                    commanderMapData.ShrineBuffs = buffService.GetBuffSpecInfosFromGroupId(descriptor.BuffId, BuffAppliesTypes.USER);
                }

                callbacks.OnSuccess(commanderMapData);
            }, false);
        }

        private void ScheduleSyncs()
        {
            // Syncs are scheduled two seconds after each arrival.
            var offset = System.TimeSpan.FromSeconds(2);
            GameService gameService = Services.GetService<GameService>();
            // don't schedule syncs when the game isn't running
            if (gameService.State == GameState.GameStates.RUNNING)
            {
                // The returning list comes from the state cache, which is rebuilt here because
                // parse completion has just cleared it.
                var commanderService = Services.GetService<CommanderService>();
                var returningCommanders = commanderService.GetRosteredCommandersByState(CommanderState.RETURNING);
                if (returningCommanders != null)
                {
                    foreach (var commander in returningCommanders)
                    {
                        // One sync per rostered returning commander; for example, arrival at local
                        // time T schedules a sync at T plus 2 seconds.
                        gameService.ScheduleSync(commander.Commander.ArriveTimeLocal + offset);
                    }
                }
            }
        }

        private List<Commander> GetUpdatedCommanders(Military newMilitary)
        {
            // Stays empty when there is no previous Military to compare against.
            List<Commander> commanders = new List<Commander>();
            if (_military != null)
            {
                foreach (Commander nc in newMilitary.Commanders)
                {
                    bool added = true;
                    foreach (Commander oc in _military.Commanders)
                    {
                        // A new commander is left out only when some old entry has the same id, is
                        // Equals-equal, and has the same roster membership. New ids, changed
                        // commanders, and commanders that joined or left the roster are all
                        // reported.
                        if (oc.Id == nc.Id && oc.Equals(nc))
                        {
                            if (!RosterStateUpdated(nc.Id, _military, newMilitary))
                            {
                                added = false;
                            }
                        }
                    }
                    if (added)
                    {
                        commanders.Add(nc);
                    }
                }
            }
            return commanders;
        }

        private bool RosterStateUpdated(int commanderId, Military oldMilitary, Military newMilitary)
        {
            bool oldIsRostered = oldMilitary.IsRostered(commanderId);
            bool newIsRostered = newMilitary.IsRostered(commanderId);
            // XOR is true when the commander is rostered in exactly one of the two Military
            // models.
            return (newIsRostered ^ oldIsRostered);
        }

        private CommanderSpec GetCommanderSpec(int id)
        {
            // Returns null when the race spec or its specs are missing, or when no spec has this
            // id.
            if (_raceSpec != null && _raceSpec.CommanderSpecs != null)
            {
                foreach (var spec in _raceSpec.CommanderSpecs)
                {
                    if (spec.Id == id)
                        return spec;
                }
            }
            return null;
        }
    }
}
