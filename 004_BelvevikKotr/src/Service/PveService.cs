/*
 * Keeps the latest Targets model from the server, raises a PvE event on each update and answers
 * lookups on PvE targets by id or map position. Lookups scan the target list linearly and return
 * null, or an empty list, before any Targets model has arrived. InitiateAttack builds a
 * battle-creation request from a position, a commander id and a travel path, and logs when the
 * request fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Network;

namespace Belvevik.Kotr.Service
{
    public class PveService : GSService
    {
        Targets Targets { get; set; }

        public PveService(ServerContext context) : base(context)
        {
            Models.RegisterModelListener<Targets>(HandleTargetsUpdate);
        }

        void HandleTargetsUpdate(GSModel model)
        {
            Targets = model as Targets;
            PveEvents.TriggerPveTargetsUpdated();
        }

        public List<Target> GetCurrentTargets()
        {
            if (Targets != null)
            {
                return Targets.TargetList;
            }

            // Before the first update, callers get a fresh empty list rather than null.
            return new List<Target>();
        }

        public bool IsPveAtPos(int x, int y)
        {
            return GetTargetByPos(x, y) == null ? false : true;
        }

        /// <summary>
        /// Returns the first target whose position matches, so if several share a cell the later
        /// ones are not found.
        /// </summary>
        public Target GetTargetByPos(int x, int y)
        {
            if (Targets != null)
            {
                foreach (Target t in Targets.TargetList)
                {
                    if (t.Position.X == x && t.Position.Y == y)
                    {
                        return t;
                    }
                }
            }

            return null;
        }

        public Target GetTargetById(string id)
        {
            if (Targets != null)
            {
                foreach (Target t in Targets.TargetList)
                {
                    // Exact, case-sensitive string comparison; the first match wins.
                    if (t.Id.Equals(id))
                    {
                        return t;
                    }
                }
            }

            return null;
        }

        public bool DoesTargetExist(string id, int x, int y)
        {
            // The id and the position are checked separately, so this is true even when the target
            // at (x, y) is a different one from the id's target.
            return GetTargetById(id) != null && GetTargetByPos(x, y) != null;
        }

        public ArmyBreakdown GetPveCampBreakdown(int level)
        {
            List<ArmyBreakdown> breakdowns = ServerConfig.StaticModel.PveBreakdown;

            // Levels are 1-based: level 1 maps to index 0, and with 5 breakdowns level 6 returns
            // null.
            if (level > breakdowns.Count) return null;

            return breakdowns[level - 1];
        }

        public void InitiateAttack(MapPoint pos, int commanderId, TravelPath path)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.BATTLE_CREATE_PVE);
            // Starts from the dispatcher's default root and adds to it, unlike PathService's path
            // request, which begins from a bare object.
            JsonNode root = Dispatcher.GetDefaultRequestRoot();
            root.AddField("x", pos.X);
            root.AddField("y", pos.Y);
            root.AddField("squad_id", commanderId);
            // Points are nested as path.points, each one an {x, y} object in path order; e.g.
            // points (1,2) then (1,3) are sent as two objects in that order.
            JsonNode pathNode = new JsonNode(JsonNode.Type.OBJECT);
            root.AddField("path", pathNode);
            JsonNode pointsArray = new JsonNode(JsonNode.Type.ARRAY);
            pathNode.AddField("points", pointsArray);
            foreach (MapPoint point in path.Points)
            {
                JsonNode pointNode = new JsonNode(JsonNode.Type.OBJECT);
                pointNode.AddField("x", point.X);
                pointNode.AddField("y", point.Y);
                pointsArray.Add(pointNode);
            }

            request.Body = root.print();

            // Only failures are handled, by logging the commander id.
            RequestDispatcher.OnResponseReceived responseReceived = delegate (bool requestSuccessful)
            {
                if (!requestSuccessful)
                {
                    Belvevik.Server.Core.Utils.LogUtils.LogWarning("PVE Service: Request to create pve battle with commander {0} failed.", commanderId);
                }
            };

            Dispatcher.DispatchRequest(request, responseReceived);
        }
    }
}
