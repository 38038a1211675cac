/*
 * Serves kingdom-level state to the rest of the client and sends kingdom actions to the game
 * server. Model listeners registered in the constructor cache the latest Resources, Kingdom and
 * LoginReport. Many getters read those cached fields, while others fetch the model store directly
 * on each call. Action methods build a JSON body, post it to a game-server endpoint through the
 * Dispatcher and, on success, raise gameplay events such as reward claimed, slot unlocked or task
 * collected. Kingdom updates compare the old and new State to raise a state-change event.
 * HandleState then routes the current State through a lookup table to a handler that acknowledges
 * it with the server.
 */
using System;
using System.Collections.Generic;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Api;
using Belvevik.Server.Network;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Events.Server;

namespace Belvevik.Kotr.Service
{
    public class SettlementService : GSService
    {
        /// <summary>
        /// Highest watchtower level. At this level GetNextWatchTowerLevel returns -1, and the
        /// radius formula adds 5 instead of 4.
        /// </summary>
        public const Int32 MAX_WATCHTOWER_LEVEL = 20;

        /// <summary>
        /// Latest Resources from the model listener. It is null until the first update, which
        /// GetTotalPremiumCurrency handles by returning 0.
        /// </summary>
        private Resources _resources;
        /// <summary>
        /// Latest Kingdom stored by HandleKingdomUpdate. Most getters below read it directly, so
        /// they need a Kingdom update to have arrived first.
        /// </summary>
        private Kingdom _kingdom;
        /// <summary>
        /// Latest LoginReport. GetLoginReport returns an empty LoginReportData while this is null.
        /// </summary>
        private LoginReport _loginReport;
        /// <summary>
        /// District ids walked by the repair methods. GetDistrictList hands out this same list, so
        /// changes made by a caller change what later repairs cover.
        /// </summary>
        private List<string> _districtIdList;
        /// <summary>
        /// Maps each KingdomState to the handler that HandleState runs for it.
        /// </summary>
        private Dictionary<KingdomState, Action<CallbackContainer<int>>> _stateEvents;

        internal SettlementService(ServerContext ctx) : base(ctx)
        {
            _districtIdList = new List<string> { "FOOD_PRODUCTION", "TIMBER_PRODUCTION", "STONE_PRODUCTION", "ORE_PRODUCTION", "KEEP" };

            // Each listener replaces its cached field when the model store reports a new model of
            // that type.
            Models.RegisterModelListener<Resources>(HandleResourceUpdate);
            Models.RegisterModelListener<Kingdom>(HandleKingdomUpdate);
            Models.RegisterModelListener<LoginReport>(HandleLoginReport);

            // Only these three states have handlers. Indexing in HandleState throws
            // KeyNotFoundException for any other State.
            _stateEvents = new Dictionary<KingdomState, Action<CallbackContainer<int>>> {
                { KingdomState.NoState, NullHandler },
                { KingdomState.ProvinceUpRequired, ProvinceUpHandler },
                { KingdomState.ProvinceUpPending, ProvinceUpPendingHandler }
            };
        }

        public List<string> GetDistrictList()
        {
            return _districtIdList;
        }

        private void HandleLoginReport(GSModel model)
        {
            _loginReport = model as LoginReport;
        }

        private void HandleResourceUpdate(GSModel model)
        {
            _resources = model as Resources;
        }

        private void HandleKingdomUpdate(GSModel model)
        {
            // The comparison must run before _kingdom is replaced, because CheckStateChange
            // compares the incoming State with the cached one. For example, a cached
            // ProvinceUpRequired and an incoming ProvinceUpPending give true.
            bool changed = CheckStateChange(model as Kingdom);
            _kingdom = model as Kingdom;

            // Alert listeners in gameplay that our kingdom data changed(but code still needs to be in service to avoid game logic)
            KingdomEvents.TriggerKingdomUpdated();

            if (changed)
            {
                // Fires after the general update event, so state-change listeners already see the
                // new _kingdom stored.
                KingdomEvents.TriggerKingdomStateChange();
            }
        }

        /// <summary>
        /// Falls back to NoState before any Kingdom has arrived.
        /// </summary>
        public KingdomState GetKingdomState()
        {
            if (_kingdom != null)
            {
                return _kingdom.State;
            }
            return KingdomState.NoState;
        }

        public void AcknowledgeNotification(String uuid)
        {
            KotrContext.Instance.Dispatch(new AcknowledgeNotificationEvent(uuid));
        }

        /// <summary>
        /// Builds a fresh report on each call from the cached LoginReport, joining it with battle,
        /// commander and map data from other services.
        /// </summary>
        public LoginReportData GetLoginReport()
        {
            LoginReportData data = new LoginReportData();
            if (_loginReport != null)
            {
                BattleService battleService = Services.GetService<BattleService>();
                CommanderService commanderService = Services.GetService<CommanderService>();
                // Battle reports the battle service cannot find are left out with a warning, so
                // Reports can hold fewer entries than BattlesFought.
                foreach (KeyValuePair<string, KingdomInfo> kvp in _loginReport.BattlesFought)
                {
                    BattleReport battleReport = battleService.GetBattleReport(kvp.Key);
                    if (battleReport != null)
                    {
                        data.Reports.Add(battleReport);
                    }
                    else
                    {
                        LogUtils.LogWarning("Settlement Service: Warning - recieved battle report ID in login report, but battle service returned null for that ID, skipping this report.");
                    }
                }

                // Adds one entry per key of DistrictDefenseBreakdown. A CommanderId of 0 or below
                // means no commander, so data stays null instead of calling GetCommander.
                foreach (KeyValuePair<string, DistrictDefenseReport> kvp in _loginReport.DistrictDefenseBreakdown)
                {
                    data.Commanders[kvp.Key] = new LoginReportData.CommanderDefenseInfo {
                        involvedInBattle = kvp.Value.WasAttacked,
                        totalExp = kvp.Value.XpGained,
                        data = kvp.Value.CommanderId > 0 ? commanderService.GetCommander(kvp.Value.CommanderId) : null
                    };
                }

                // A recorded keep attacker sets KeepDefended to false and fills in the attacker
                // details.
                if (_loginReport.KeepAttacker != null)
                {
                    data.KeepDefended = false;

                    WorldMapService mapService = Services.GetService<WorldMapService>();
                    // Both positions are reduced to regions before the distance is measured.
                    // inRealmRange is true for a distance of 0 or 1, so an attacker one realm away
                    // gives true and one two realms away gives false.
                    Model.WorldMap.MapPoint region1 = MapUtils.TileToRegion(_loginReport.KeepAttacker.Position);
                    Model.WorldMap.MapPoint region2 = MapUtils.TileToRegion(_kingdom.Location);
                    int inRange = mapService.GetRealmDistance(region2, region1);
                    bool inRealmRange = (inRange <= 1);

                    data.AttackerInfo = new LoginReportData.LastKeepAttackerInfo {
                        allianceName = _loginReport.KeepAttackerAlliance,
                        kingdomInfo = _loginReport.KeepAttacker,
                        inRealmRange = inRealmRange,
                        userId = _loginReport.KeepAttackerId,
                        griefShieldData = new LoginReportData.GriefShieldNotification(DateTimeFactory) {
                            BattleId = _loginReport.KeepDefeatReport,
                            ShieldDuration = _loginReport.ShieldDuration,
                            ShieldExpiry = _loginReport.ShieldExpiry }
                    };
                }
            }
            return data;
        }

        /// <summary>
        /// Posts the claim and raises RewardClaimed only after the server accepts it.
        /// notification_id is sent only when uuid is non-empty; otherwise the field is omitted.
        /// </summary>
        public void ClaimReward(String rewardId, String rewardChoice, String uuid)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.REWARD_CLAIM);
            JsonNode node = new JsonNode(JsonNode.Type.OBJECT);
            node.AddField("reward_id", rewardId);
            node.AddField("reward_choice", rewardChoice);
            if (!String.IsNullOrEmpty(uuid))
            {
                node.AddField("notification_id", uuid);
            }
            request.Body = node.print();
            Dispatcher.DispatchRequest(request, delegate (Boolean requestSuccessful) {
                if (requestSuccessful)
                {
                    ObjectiveEvents.TriggerRewardClaimed();
                }
                else
                {
                    LogUtils.LogWarning("Settlement Service: Request to claim reward failed.");
                }
            });
        }

        /// <summary>
        /// A failure is only logged, and no event is raised on success.
        /// </summary>
        public void SetSigil(String serialisedSigil)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.SIGIL_SET);
            JsonNode node = new JsonNode(JsonNode.Type.OBJECT);
            node.AddField("sigil", serialisedSigil);
            request.Body = node.print();
            Dispatcher.DispatchRequest(request, delegate (Boolean requestSuccessful) {
                if (!requestSuccessful)
                {
                    LogUtils.LogWarning("Settlement Service: Request to set sigil failed.");
                }
            });
        }

        /// <summary>
        /// Unlike the getters that read _kingdom, this one fetches the Kingdom from the model store
        /// on each call, as do IsProtected, GetRaceId and GetUserId.
        /// </summary>
        public Int64 GetShieldTimeRemaining()
        {
            return Models.FetchModel<Kingdom>().ShieldTimeLeft;
        }

        public Boolean IsProtected()
        {
            return Models.FetchModel<Kingdom>().Protected;
        }

        public Resources GetCurrentResources()
        {
            return Models.FetchModel<Resources>();
        }

        /// <summary>
        /// Any NameChangeCount other than 0 gives false.
        /// </summary>
        public Boolean AllowedToChangeName()
        {
            return _kingdom.NameChangeCount == 0;
        }

        public String GetKingdomName()
        {
            return _kingdom.Name;
        }

        public Int32 GetLongestKillStreak()
        {
            return _kingdom.LongestKillStreak;
        }

        public String GetRaceId()
        {
            return Models.FetchModel<Kingdom>().RaceSpec.Id;
        }

        public String GetUserId()
        {
            return Models.FetchModel<Kingdom>().UserId;
        }

        /// <summary>
        /// Needs both the Kingdom and the StaticModel's Config. If either is missing, it returns
        /// null rather than building a QueueData.
        /// </summary>
        public QueueData GetQueueData()
        {
            Kingdom kingdom = Models.FetchModel<Kingdom>();
            StaticModel staticModel = Models.FetchModel<StaticModel>();
            Config Config = staticModel != null ? staticModel.Config : null;
            if (kingdom == null || Config == null)
            {
                return null; //Since this can be called before KOTR is up, return nothing if we don't have any data.
            }
            QueueData data = new QueueData(kingdom, Models.FetchModel<TaskQueue>(), Config);
            return data;
        }

        /// <summary>
        /// The queue type is sent as its integer enum value. SlotUnlocked fires only on success.
        /// </summary>
        public void UnlockQueueSlot(QueueData.QueueType type)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.UNLOCK_QUEUE_SLOT);
            JsonNode node = new JsonNode(JsonNode.Type.OBJECT);
            node.AddField("queue_id", (Int32)type);
            request.Body = node.print();
            Dispatcher.DispatchRequest(request, delegate (Boolean requestSuccessful) {
                if (requestSuccessful)
                {
                    TaskEvents.TriggerSlotUnlocked();
                }
                else
                {
                    LogUtils.LogWarning("Settlement Service: Request to unlock queue slot failed.");
                }
            });
        }

        /// <summary>
        /// On success, HandleCompleteTask receives this same request so it can pop the PendingTask
        /// keyed by the request's Uid.
        /// </summary>
        public void CollectTaskItem(QueueData.QueueType queue, Int32 id)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.TASK_COLLECT);
            JsonNode node = new JsonNode(JsonNode.Type.OBJECT);
            node.AddField("queue_id", (Int32)queue);
            node.AddField("task_id", id);
            request.Body = node.print();
            Dispatcher.DispatchRequest(request, delegate (Boolean requestSuccessful) {
                if (requestSuccessful)
                {
                    HandleCompleteTask(queue, id, request);
                }
                else
                {
                    LogUtils.LogWarning("Settlement Service: Request to collect task item failed.");
                }
            });
        }

        /// <summary>
        /// Shares its success path with CollectTaskItem, so a sped-up task goes through
        /// HandleCompleteTask just like a collected one.
        /// </summary>
        public void SpeedupQueueItem(QueueData.QueueType type, Int32 taskId)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.TASK_SPEEDUP);
            JsonNode node = new JsonNode(JsonNode.Type.OBJECT);
            node.AddField("queue_id", (Int32)type);
            node.AddField("task_id", taskId);
            request.Body = node.print();
            Dispatcher.DispatchRequest(request, delegate (Boolean requestSuccessful) {
                if (requestSuccessful)
                {
                    HandleCompleteTask(type, taskId, request);
                }
                else
                {
                    LogUtils.LogWarning("Settlement Service: Request to collect task item failed.");
                }
            });
        }

        /// <summary>
        /// TaskCollected fires for every queue type first. The switch then raises a type-specific
        /// event only for builder, recruiter and researcher queues.
        /// </summary>
        private void HandleCompleteTask(QueueData.QueueType queue, Int32 taskId, HttpRequest request)
        {
            TaskEvents.TriggerTaskCollected(queue);
            // PopVolatileModel is keyed by request.Uid, which ties the PendingTask to the request
            // that just succeeded.
            PendingTask task = Models.PopVolatileModel<PendingTask>(request.Uid);
            switch (queue)
            {
                case QueueData.QueueType.BUILDER://Regular building
                    // The district service turns the task's district id and item id into an
                    // upgrade name for the event.
                    string district = Services.GetService<DistrictService>().GetUpgradeName(task.DistrictId, task.ItemId);
                    DistrictEvents.TriggerUpgradeCollected(task.DistrictId, district);
                    break;
                case QueueData.QueueType.RECRUITER://Recruiting
                    MilitaryEvents.TriggerTroopsSpawned(task.ItemId, task.ItemCount);
                    break;
                case QueueData.QueueType.RESEARCHER://Researching a piece of equipment
                    // Itemtype 1 raises the unit equipment event and 2 the commander equipment
                    // event. Any other value raises no research event.
                    if (task.Itemtype == 1)
                    {
                        MilitaryEvents.TriggerUnitEquipmentResearched(task.ItemId);
                    }
                    else if (task.Itemtype == 2)
                    {
                        MilitaryEvents.TriggerCommanderEquipmentResearched(task.ItemId);
                    }
                    break;
            }
        }

        /// <summary>
        /// Argument order matters: costs go to ResourceQuery as silver, ore, food, stone, timber,
        /// workers, together with the current Resources model.
        /// </summary>
        public ResourceQuery QueryResources(ResourceBundle actionCost)
        {
            return new ResourceQuery(
                Models.FetchModel<Resources>(), 
                actionCost.Silver, 
                actionCost.Ore, 
                actionCost.Food, 
                actionCost.Stone, 
                actionCost.Timber,
                actionCost.Workers);
        }

        public Int64 GetTotalXP()
        {
            return _kingdom.XP;
        }

        public Int32 GetLevel()
        {
            return _kingdom.Level;
        }

        /// <summary>
        /// Compares the cached level with the configured minimum. For example, level 5 with
        /// AllianceLevelMin 5 gives true, and level 4 gives false.
        /// </summary>
        public Boolean CanJoinAlliances()
        {
            return GetLevel() >= Models.FetchModel<StaticModel>().Config.AllianceConfig.AllianceLevelMin;
        }

        public String GetAlliance()
        {
            return _kingdom.Alliance;
        }

        public Int64 GetLevelXPStart()
        {
            return _kingdom.LevelXPStart;
        }

        public Int64 GetLevelXPEnd()
        {
            return _kingdom.LevelXPEnd;
        }

        public Int32 GetTutorialStage()
        {
            return _kingdom.TutorialStage;
        }

        /// <summary>
        /// Returns the first value the dictionary enumerates, or null when the dictionary is null
        /// or empty. With several objectives, which one comes first follows Dictionary enumeration
        /// order, which that type does not define.
        /// </summary>
        public Objective GetCurrentObjective()
        {
            Dictionary<String, Objective> objs =  Models.FetchModel<Kingdom>().CurrentObjectives;
            if (objs != null)
            {
                foreach (Objective objective in objs.Values)
                {
                    return objective;
                }
            }
            return null;
        }

        public Int32 GetWatchTowerLevel()
        {
            return Models.FetchModel<Kingdom>().WatchtowerLevel;
        }

        public String GetWatchTowerDistrictId()
        {
            return "WATCHTOWER";
        }

        /// <summary>
        /// Builds the id from the next level; for example, watchtower level 3 gives TOWER_lvl_4.
        /// </summary>
        public String GetNextWatchTowerUpgradeId()
        {
            return String.Format("TOWER_lvl_{0}", GetNextWatchTowerLevel());
        }

        /// <summary>
        /// Returns -1 once the current level reaches MAX_WATCHTOWER_LEVEL. For example, level 19
        /// gives 20, and level 20 gives -1.
        /// </summary>
        public Int32 GetNextWatchTowerLevel()
        {
            if (Models.FetchModel<Kingdom>().WatchtowerLevel >= SettlementService.MAX_WATCHTOWER_LEVEL)
            {
                return -1;
            }
            return Models.FetchModel<Kingdom>().WatchtowerLevel + 1;
        }

        /// <summary>
        /// Treats -1 from GetNextWatchTowerLevel as no further level and returns null. Otherwise,
        /// both ratios come from the static Config whatever the level.
        /// </summary>
        public WatchTowerDesc GetWatchTowerDesc(Int32 watchTowerLevel)
        {
            if (watchTowerLevel != -1)
            {
                return new WatchTowerDesc
                {
                    Radius = GetWatchTowerRadius(watchTowerLevel),
                    Level = watchTowerLevel,
                    Ratio0 = GetWatchTowerRatio(0),
                    Ratio1 = GetWatchTowerRatio(1)
                };
            }
            return null;
        }

        /// <summary>
        /// Levels below the maximum get level + 4, and the maximum gets level + 5. For example,
        /// level 7 gives 11, level 19 gives 23, and level 20 gives 25.
        /// </summary>
        private float GetWatchTowerRadius(Int32 watchTowerLevel)
        {
            if (watchTowerLevel < SettlementService.MAX_WATCHTOWER_LEVEL)
            {
                return watchTowerLevel + 4;
            }
            else
            {
                return watchTowerLevel + 5;
            }
        }

        /// <summary>
        /// Any ratioN other than 0 reads WatchTowerRadiusRatio1.
        /// </summary>
        private float GetWatchTowerRatio(Int32 ratioN)
        {
            if (ratioN == 0)
                return Models.FetchModel<StaticModel>().Config.WatchTowerRadiusRatio0;
            else
                return Models.FetchModel<StaticModel>().Config.WatchTowerRadiusRatio1;
        }

        public Int32 GetBuildingRating()
        {
            return _kingdom.BuildingRating;
        }

        public DateTime GetShieldExpiryLocal()
        {
            return _kingdom.ShieldExpiryLocal;
        }

        public Int64 ShieldTimeLeft()
        {
            return _kingdom.ShieldTimeLeft;
        }

        public Boolean Shielded()
        {
            return _kingdom.Shielded;
        }

        /// <summary>
        /// Null and empty sigil strings both count as not configured.
        /// </summary>
        public Boolean IsSigilConfigured()
        {
            return !String.IsNullOrEmpty(_kingdom.SigilConfig);
        }

        public String GetOurSigilConfig()
        {
            return _kingdom.SigilConfig;
        }

        /// <summary>
        /// Posts an empty JSON object. Nothing local changes, and a failure is only logged.
        /// </summary>
        public void SkipTutorial()
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.SKIP_TUTORIAL);
            request.Body = "{}";
            Dispatcher.DispatchRequest(request, delegate (Boolean requestSuccessful) {
                if (!requestSuccessful)
                {
                    LogUtils.LogWarning("Settlement Service: Request to skip tutorial failed.");
                }
            });
        }

        /// <summary>
        /// Fills the caller's KingdomInfo in place. The values mix the cached _kingdom with
        /// IsProtected, which fetches the Kingdom from the model store.
        /// </summary>
        public void GetOurKingdomInfo(ref KingdomInfo info)
        {
            info.ExplicitSetAll(_kingdom.Location, GetKingdomName(), GetBuildingRating(), GetOurSigilConfig(), _kingdom.ShieldExpiryServer, GetLevel(), GetAlliance(), IsProtected(), GetLongestKillStreak());
        }

        public string GetOurAllianceId()
        {
            return _kingdom.Alliance;
        }

        /// <summary>
        /// A null or empty alliance id both mean no alliance.
        /// </summary>
        public Boolean HasAlliance()
        {
            return !String.IsNullOrEmpty(GetOurAllianceId());
        }

        /// <summary>
        /// For each district in _districtIdList, asks the district service for its damaged upgrades
        /// and issues one repair per upgrade name.
        /// </summary>
        public void RepairAllBuildings()
        {
            DistrictService districtService = KotrContext.Instance.ServerContext.Api.Services.GetService<DistrictService>();
            foreach (string dId in _districtIdList)
            {
                List<String> damagedUpgradeNames = districtService.GetDamagedUpgrades(dId);
                foreach (string duName in damagedUpgradeNames)
                {
                    Services.GetService<DistrictService>().RepairDistrict(dId, duName);
                }
            }
        }

        /// <summary>
        /// Repairs only the walls the district service reports as not online, with one RepairWall
        /// call per such district.
        /// </summary>
        public void RepairAllWalls()
        {
            DistrictService districtService = KotrContext.Instance.ServerContext.Api.Services.GetService<DistrictService>();
            foreach (string dId in _districtIdList)
            {
                if (!districtService.IsWallOnline(dId))
                {
                    Services.GetService<DistrictService>().RepairWall(dId);
                }
            }
        }

        public Int32 GetTotalPremiumCurrency()
        {
            if (_resources != null)
            {
                return _resources.PremiumCurrency;
            }
            return 0;
        }

        /// <summary>
        /// Reads the cached Resources. Types without a case here fall through and give 0.
        /// </summary>
        public Int32 GetTotalResourceAmount(ResourceTypes type)
        {
            switch (type)
            {
                case ResourceTypes.SILVER: return _resources.Silver;
                case ResourceTypes.FOOD: return _resources.Food;
                case ResourceTypes.ORE: return _resources.Ore;
                case ResourceTypes.STONE: return _resources.Stone;
                case ResourceTypes.TIMBER: return _resources.Timber;
            }
            return 0;
        }

        /// <summary>
        /// Scans the objective specs for the key equal to objectiveId. It returns null when that
        /// objective is missing, has no AchievementSpec, or has no platform spec for the chosen
        /// environment.
        /// </summary>
        public string GetAchievementId(AchievementEnvironment environment, AchievementPlatform platform, String objectiveId)
        {
            Dictionary<String, ObjectiveSpec> specs = Models.FetchModel<StaticModel>().ObjectiveSpecs;
            if (specs != null)
            {
                foreach (var kvp in specs)
                {
                    ObjectiveSpec spec = kvp.Value;
                    if (kvp.Key.Equals(objectiveId) && spec.AchievementSpec != null)
                    {
                        AchievementPlatformSpec platformSpec;
                        // Any environment other than Dev uses the Live ids.
                        if (environment == AchievementEnvironment.Dev)
                        {
                            platformSpec = spec.AchievementSpec.Dev;
                        }
                        else
                        {
                            platformSpec = spec.AchievementSpec.Live;
                        }

                        if (platformSpec != null)
                        {
                            // Any platform other than Android is given the iOS id.
                            if (platform == AchievementPlatform.Android)
                            {
                                return platformSpec.Android;
                            }
                            else
                            {
                                return platformSpec.Ios;
                            }
                        }
                    }
                }
            }
            return null;
        }

        // Stuff for moving up provinces
        private bool CheckStateChange(Kingdom kingdom)
        {
            // Reports a change only when both the incoming and the cached Kingdom exist, so the
            // first Kingdom received never counts as a state change.
            if (kingdom != null && _kingdom != null && kingdom.State != _kingdom.State)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the handler for the cached Kingdom's current State and passes the caller's
        /// callbacks through. The NoState handler does nothing and never calls them.
        /// </summary>
        public void HandleState(CallbackContainer<int> callbacks)
        {
            _stateEvents[this._kingdom.State].Invoke(callbacks);
        }

        void NullHandler(CallbackContainer<int> callbacks)
        {
            // Don't take any action
        }

        /// <summary>
        /// Acknowledges the state with an empty JSON body. Success reports 0 through the callbacks;
        /// failure builds a GSError, logs it and passes it to OnError.
        /// </summary>
        void ProvinceUpHandler(CallbackContainer<int> callbacks)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.ACKNOWLEDGE_STATE);
            request.Body = "{}";
            Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful) {
                if (requestSuccessful)
                {
                    callbacks.OnSuccess(0);
                }
                else
                {
                    var _error = new GSError();
                    _error.Message = "Map Service: An error occurred moving up world.";
                    Belvevik.Lumberjack.Logger.LogCommand(Belvevik.Lumberjack.LogLevel.ERROR, _error.Message);
                    callbacks.OnError(_error);
                }
            });
        }

        /// <summary>
        /// Sends the same acknowledgement as ProvinceUpHandler but with a LONG timeout policy. On
        /// success, MovedUpProvince fires before OnSuccess.
        /// </summary>
        void ProvinceUpPendingHandler(CallbackContainer<int> callbacks)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.ACKNOWLEDGE_STATE);
            request.TimeoutPolicy = HttpRequest.RequestTimeoutTolerance.LONG;
            request.Body = "{}";
            Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful) {
                if (requestSuccessful)
                {
                    MapEvents.TriggerMovedUpProvince();
                    callbacks.OnSuccess(0);
                }
                else
                {
                    var _error = new GSError();
                    _error.Message = "Map Service: An error occurred moving up world.";
                    Belvevik.Lumberjack.Logger.LogCommand(Belvevik.Lumberjack.LogLevel.ERROR, _error.Message);
                    callbacks.OnError(_error);
                }
            });
        }
    }
}
