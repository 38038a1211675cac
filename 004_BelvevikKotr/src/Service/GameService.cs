/*
 * Runs the player-state sync with the game server and loads the static and crafting models.
 * Initialise sets the default headers used by every request. ForceSyncWithGameServer must complete
 * once before ScheduleSync is allowed, and that first response also registers the periodic sync.
 * Periodic, scheduled and forced syncs all post to the same player-state endpoint and end in
 * HandleSyncResponse, which raises the sync-complete event on success. Tick advances the GameState
 * and raises a change event when it reports one, and ResponseRootData models update the server
 * clock.
 */
using System;
using Belvevik.Kotr.Model.Items;
namespace Belvevik.Kotr.Service
{
    using Belvevik.Server.Api;
    using Belvevik.Server.Core.Utils;
    using Belvevik.Server.Network;
    using Model;
    using UnityEngine;
    using Utility;
    using Events.Server;

    public class GameService : GSService
    {
        #region Properties

        private Scheduler _scheduler;
        private static readonly string AUTH_HEADER = "X-AUTH-SESSION-ID";
        private static readonly string VERSION_HEADER = "X-KOTR-VERSION";
        /// <summary>
        /// A single scheduler key is shared by the periodic task and by one-off ScheduleSync tasks.
        /// </summary>
        private static readonly string SYNC_TASK_KEY = "sync";

        private bool _initialSyncComplete = false;

        internal GameState _state;


        /// <summary>
        /// Reports UNINITIALISED when no GameState exists.
        /// </summary>
        internal GameState.GameStates State
        {
            get
            {
                if(_state != null)
                    return _state.CurrentState;
                else
                    return GameState.GameStates.UNINITIALISED;
            }
        }


        internal bool SyncsRunning
        {
            get;
            private set;
        }

        int _periodicSyncInterval = 600; // 10 mins

        public int PeriodicSyncInterval
        {
            get
            {
                return _periodicSyncInterval;
            }
            // Each assignment registers the periodic task again under SYNC_TASK_KEY with the new
            // interval, even before the initial sync. GameEventService sets this when its event
            // connection drops or returns.
            set
            {
                _periodicSyncInterval = value;
                _scheduler.AddPeriodicTask(SYNC_TASK_KEY, _periodicSyncInterval, HandleSync);
            }
        }

        #endregion

        internal GameService(Belvevik.Server.Core.ServerContext ctx) : base(ctx)
        {
            _scheduler = ctx.Internals.Scheduler;

            Models.RegisterModelListener<ResponseRootData>(ResponseRootHandler);
            _initialSyncComplete = false;
            _periodicSyncInterval = 600;
            SyncsRunning = false;
            _state = new GameState(ctx, 10, 60);
        }

        public void Initialise(string sessionId, string gameVersion, bool encryptRequests)
        {
            //Set all of the Default Headers
            Dispatcher.SetDefaultHeader(AUTH_HEADER, sessionId);
            // The value is the runtime platform name, a colon, then gameVersion.
            Dispatcher.SetDefaultHeader(VERSION_HEADER, String.Format("{0}:{1}", Application.platform, gameVersion));
            Dispatcher.SetDefaultHeader("Content-Type", "application/json");

            //If we're encrypting, we want to use the session id as our encryption key.
            if(encryptRequests)
            {
                Dispatcher.EncryptionKey = sessionId;
            }
        }

        public void LoadStaticModel(CallbackContainer<int> callbacks)
        {
            LogUtils.LogDebug("ConfigService: Loading static model.");

            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.STATIC_MODEL);
            request.Body = "{}";

            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if(requestSuccessful)
                {
                    // The model is fetched only after success. The caller's callback then runs
                    // before the static-sync event fires.
                    ServerConfig.StaticModel = Models.FetchModel<StaticModel>();
                    callbacks.OnSuccess(0);
                    GameEvents.TriggerStaticSyncComplete();
                }
                else
                {
                    LogUtils.LogWarning("ConfigService: An error occurred loading the static model. The model will not be available");
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        public void LoadStaticCraftingModel(CallbackContainer<int> callbacks)
        {
            LogUtils.LogDebug("ConfigService: Loading static crafting model.");

            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.STATIC_MODEL_CRAFTING);
            request.Body = "{}";

            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if(requestSuccessful)
                {
                    ServerConfig.Crafting = Models.FetchModel<CraftingModel>();
                    callbacks.OnSuccess(0);
                    GameEvents.TriggerCraftingDataLoaded();
                }
                else
                {
                    LogUtils.LogWarning("ConfigService: An error occurred loading the static crafting model. The model will not be available");
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }

        public void ForceSyncWithGameServer(CallbackContainer<int> callbacks)
        {
            var req = GetSyncRequest(true);

            Dispatcher.DispatchRequest(req, (requestSuccessful)=>{
                // The first response, successful or not, marks the initial sync done and starts
                // periodic syncing. ScheduleSync therefore works afterwards even if that first
                // sync failed.
                if(!_initialSyncComplete)
                {
                    _initialSyncComplete = true;
                    _scheduler.AddPeriodicTask(SYNC_TASK_KEY, _periodicSyncInterval, HandleSync);
                    SyncsRunning = true;
                }

                HandleSyncResponse(requestSuccessful);
                if(requestSuccessful)
                {
                    callbacks.OnSuccess(0);
                }
                else
                {
                    callbacks.OnError(Errors.FetchError(req.Uid));
                }
            });
        }


        public void ScheduleSync()
        {
            ScheduleSync(DateTimeFactory.UtcNow);
        }

        public void ScheduleSync(DateTime executionTime)
        {
            // The precondition is enforced with an exception rather than by queuing the task for
            // later.
            if(!_initialSyncComplete)
                throw new System.Exception("Cannot schedule a sync until the initial sync has completed, did you call 'ForceSyncWithGameServer'");

            // Uses the same SYNC_TASK_KEY as the periodic task.
            _scheduler.ScheduleTask(SYNC_TASK_KEY, executionTime, HandleSync);
        }

        internal override void Tick()
        {
            // UpdateState returns true when the state changed, and only then is the change event
            // raised.
            if(_state.UpdateState())
                GameEvents.TriggerGameStateChange(_state.CurrentState);
        }

        private void ResponseRootHandler(GSModel model)
        {
            var data = model as ResponseRootData;
            // A ServerTime of DateTime.MinValue is skipped. Otherwise the server time is paired
            // with the local UTC now.
            if(data.ServerTime != DateTime.MinValue)
                DateTimeUtils.UpdateServerTime(data.ServerTime, DateTimeFactory.UtcNow);
        }

        private void HandleSyncResponse(bool requestSuccessful)
        {
            if(requestSuccessful)
            {
                GameEvents.TriggerSyncComplete();
            }
            else
            {
                LogUtils.LogWarning("GameService: Sync request failed. Models may not be up to date.");
            }
        }

        /// <summary>
        /// Body of the scheduler task. The scheduler's callback runs after the response, whether or
        /// not the sync succeeded.
        /// </summary>
        private void HandleSync(System.Action callback)
        {
            var request = GetSyncRequest(false);

            Dispatcher.DispatchRequest(request, (requestSuccessful)=>{
                HandleSyncResponse(requestSuccessful);
                if(callback != null)
                    callback();
            });
        }

        private PostRequest GetSyncRequest(bool force)
        {
            var request = Dispatcher.GetDefaultGameServerRequest("get_player_state");

            JsonNode requestData = Dispatcher.GetDefaultRequestRoot();
            // Only forced syncs add force_sync and first_sync, both set to true. Scheduled and
            // periodic syncs send the default root alone.
            if(force)
            {
                requestData.AddField("force_sync", true);
                requestData.AddField("first_sync", true);
            }

            request.Body = requestData.print();
            return request;
        }
    }
}
