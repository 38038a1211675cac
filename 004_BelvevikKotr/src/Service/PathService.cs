/*
 * Keeps client-side copies of map travel paths: the public path list, battle paths keyed by battle
 * id, and commander deployment paths keyed by commander id, each filled by a server model
 * listener. Public paths are requested from the game server by a periodic scheduler task
 * registered with frequency 60. The request callback only logs failures, and the list itself
 * changes only when the PublicPathContainer listener replaces it. Each Tick prunes finished paths
 * and paths involving the current user from that list. Commander paths are filtered by the
 * commander's current state, read from the latest Military model while the caller enumerates.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Events.Server;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;

namespace Belvevik.Kotr.Service
{
    public class PathService : GSService
    {
        private Scheduler _scheduler;

        /// <summary>
        /// Replaced whole by HandlePublicPathUpdate and pruned in place by TickPublicPaths, so
        /// removals act on the list object the model container supplied.
        /// </summary>
        private List<PublicPath> PublicPaths;
        /// <summary>
        /// Entries are added or overwritten per battle id; nothing in this class removes them.
        /// </summary>
        private Dictionary<string, TravelPath> BattlePaths;
        /// <summary>
        /// Entries stay until overwritten, so GetPathsForState filters them by the commander's
        /// current state rather than trusting presence in the map.
        /// </summary>
        private Dictionary<int, TravelPath> CommanderPaths;

        /// <summary>
        /// Re-read from SettlementService on every ValidPath call.
        /// </summary>
        private string userId;

        internal PathService(ServerContext ctx) : base(ctx)
        {
            PublicPaths = new List<PublicPath>();
            BattlePaths = new Dictionary<string, TravelPath>(20);
            CommanderPaths = new Dictionary<int, TravelPath>(20);

            _scheduler = ctx.Internals.Scheduler;

            // Each listener replaces or merges its cache when the matching model changes.
            ctx.Api.Models.RegisterModelListener<PublicPathContainer>(HandlePublicPathUpdate);
            ctx.Api.Models.RegisterModelListener<Military>(HandleMilitaryUpdate);
            ctx.Api.Models.RegisterModelListener<PendingBattles>(HandlePendingBattlesUpdate);

            // Starts the periodic refresh; the task name is a fixed constant, so calling
            // ScheduleLoadPublicPaths again reuses the same name.
            ScheduleLoadPublicPaths(60);
        }

        #region Public API

        private static readonly string public_path_task = "public_path_task";

        public void ScheduleLoadPublicPaths(int frequency)
        {
            _scheduler.AddPeriodicTask(public_path_task, frequency, ScheduledPublicPathSync);
        }

        public void LoadPublicPaths()
        {
            RealmService srvc = Services.GetService<RealmService>();
            // Without a loaded realm there is no region point to send, so the request is skipped
            // with a warning.
            if (!srvc.RealmIsLoaded)
            {
                LogUtils.LogWarning("Cannot load paths, realm not loaded.");
            }
            else
            {
                LoadPublicPaths(srvc.GetRealmData().RealmPoint);
            }
        }

        public void LoadPublicPaths(MapPoint region)
        {
            // The body carries only the region coordinates, e.g. region (3, 7) sends region_x 3
            // and region_y 7.
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.MAP_GET_PATHS);
            JsonNode root = JsonNode.obj;
            root.AddField("region_x", region.X);
            root.AddField("region_y", region.Y);
            request.Body = root.print();

            // Only failure is handled; the path list is updated through the PublicPathContainer
            // model listener, not here.
            RequestDispatcher.OnResponseReceived responseReceived = delegate (bool requestSuccessful)
            {
                if (!requestSuccessful)
                {
                    LogUtils.LogWarning("Realm Service: An error occurred loading public paths.");
                }
            };

            Dispatcher.DispatchRequest(request, responseReceived);
        }

        public IEnumerable<PublicPath> GetPublicPaths()
        {
            // Yields lazily from whatever list PublicPaths holds when enumeration starts, so the
            // caller sees the live list rather than a snapshot.
            foreach (PublicPath path in PublicPaths)
            {
                yield return path;
            }
        }

        public IEnumerable<KeyValuePair<int, TravelPath>> GetTravellingPaths()
        {
            return GetPathsForState(CommanderState.TRAVELLING);
        }

        public IEnumerable<KeyValuePair<int, TravelPath>> GetGatheringPaths()
        {
            return GetPathsForState(CommanderState.GATHERING);
        }

        public IEnumerable<KeyValuePair<int, TravelPath>> GetReturningPaths()
        {
            return GetPathsForState(CommanderState.RETURNING);
        }

        public IEnumerable<KeyValuePair<int, TravelPath>> GetPathsForState(CommanderState state)
        {
            foreach (KeyValuePair<int, TravelPath> pair in CommanderPaths)
            {
                // The Military model is fetched again for every entry, and commanders missing from
                // it are skipped, so an old entry only shows up when its commander is in the
                // requested state.
                Commander data = Models.FetchModel<Military>().getCommanderByID(pair.Key);
                if (data != null && data.State == state)
                {
                    yield return pair;
                }
            }
        }

        #endregion


        #region Internal API

        internal override void Tick()
        {
            TickPublicPaths();
        }

        private void ScheduledPublicPathSync(Action onComplete)
        {
            // Runs on the public path schedule and starts a new load each time.
            LoadPublicPaths();
        }

        private void HandlePublicPathUpdate(GSModel model)
        {
            PublicPathContainer container = model as PublicPathContainer;
            // Adopts the container's list itself rather than a copy, then notifies map listeners.
            PublicPaths = container.Paths;
            MapEvents.TriggerPublicPathsUpdated();
        }

        private void HandleMilitaryUpdate(GSModel model)
        {
            Military military = model as Military;
            foreach (Commander data in military.Commanders)
            {
                // Only deployed commanders carry a path; the others keep whatever entry they
                // already had.
                if (data.DeploymentData != null)
                {
                    CommanderPaths[data.Id] = data.DeploymentData.Path;
                }
            }
        }

        private void HandlePendingBattlesUpdate(GSModel model)
        {
            PendingBattles battles = model as PendingBattles;
            foreach (Battle battle in battles.Battles)
            {
                // Indexer assignment adds new battles and overwrites repeats, so a duplicate id
                // keeps the latest path.
                BattlePaths[battle.Id] = battle.Path;
            }
        }

        private void TickPublicPaths()
        {
            List<PublicPath> active = PublicPaths;
            int removedPublicPaths = 0;
            // Walks backwards so RemoveAt never shifts an unvisited entry; e.g. with three paths
            // where index 1 is invalid, index 2 was already checked before the removal.
            for (int i = active.Count - 1; i >= 0; i--)
            {
                PublicPath tp = active[i];
                if (!ValidPath(tp))
                {
                    active.RemoveAt(i);
                    ++removedPublicPaths;
                }
            }

            // The event fires at most once per tick, and only when something was removed.
            if (removedPublicPaths > 0)
            {
                MapEvents.TriggerPublicPathsUpdated();
            }
        }

        private bool ValidPath(PublicPath p)
        {
            userId = Services.GetService<SettlementService>().GetUserId();
            // A path at or past full completion, e.g. 1.0, has finished and is dropped.
            if (p.JourneyCompletion >= 1.0f)
            {
                return false;
            }

            // Paths involving the current user are dropped, except returning paths on which the
            // user is the defender; paths between other players are kept.
            if (p.GetAttacker() == userId || p.GetDefender() == userId)
            {
                if (p.GetDefender().Equals(userId) && p.PathType == PublicPathType.RETURNING)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        #endregion
    }
}
