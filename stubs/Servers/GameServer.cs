// Stand-in for the game server (not the real server): POST /game/<endpoint> with a JSON body, the session in the
// X-AUTH-SESSION-ID header; answers 200 with the models the client's parsers read (kingdom, resources, districts,
// military, pending_tasks, inventory, ...) and "server_time", or {"errors":[{"code","type","msg"}]} for a request the
// player's state can't grant. The endpoints are those of 004 Model/GameServerEndpoints.cs.
using System.Text.Json.Nodes;

namespace StandIn.Servers;

public static class GameServer
{
    public static void Map(WebApplication app, World w)
    {
        app.MapPost("/game/{**endpoint}", async (HttpContext ctx, string endpoint) =>
        {
            string body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            JsonObject req = null;
            try { req = JsonNode.Parse(string.IsNullOrWhiteSpace(body) ? "{}" : body) as JsonObject; } catch (System.Text.Json.JsonException) { }
            JsonObject resp = new JsonObject();
            string session = ctx.Request.Headers["X-AUTH-SESSION-ID"];
            lock (w.Lock)
            {
                InstanceAccount account;
                if (req == null) resp["errors"] = Errors(new GameError(400, "request", "The body is not a JSON object."));
                else if (session == null || !w.InstanceSessions.TryGetValue(session, out account))
                    resp["errors"] = Errors(new GameError(401, "session", "Unknown session."));
                else
                {
                    foreach (Player p in w.Players.Values.ToList()) p.Advance();
                    Player me = w.PlayerOf(account);
                    try
                    {
                        Handle(w, me, endpoint.Trim('/'), req, resp);
                        AddMapUpdate(w, me, req, resp);
                    }
                    catch (GameError e) { resp = new JsonObject { ["errors"] = Errors(e) }; }
                    catch (Exception e) when (e is InvalidCastException || e is NullReferenceException || e is FormatException || e is InvalidOperationException || e is ArgumentException)
                    {
                        StandInServers.Log("game", "POST /game/" + endpoint + " failed: " + e);
                        resp = new JsonObject { ["errors"] = Errors(new GameError(500, "server", "The request could not be read: " + e.Message)) };
                    }
                }
                resp["server_time"] = J.Ts(w.Now);
            }
            StandInServers.Log("game", "POST /game/" + endpoint + (resp["errors"] != null ? " -> " + J.S(resp["errors"][0]["msg"]) : ""));
            await Results.Text(J.Text(resp), "application/json").ExecuteAsync(ctx);
        });
    }

    static JsonArray Errors(GameError e)
    {
        return new JsonArray(new JsonObject { ["code"] = e.Code, ["type"] = e.Type, ["msg"] = e.Message });
    }

    /// <summary>Requests carry "map_state" (region and time of the last tile update) once the map is loaded; tiles changed since come back.</summary>
    static void AddMapUpdate(World w, Player me, JsonObject req, JsonObject resp)
    {
        string region = J.S(req["map_state"]?["region_id"]);
        if (region == null || resp["map_state"] != null) return;
        DateTime last;
        if (DateTime.TryParse(J.S(req["map_state"]["last_updated"]), System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out last) && last >= w.MapChanged) return;
        string[] parts = region.Split(':');
        resp["map_state"] = w.DynamicGrid(int.Parse(parts[1]), int.Parse(parts[2]), me.Id);
    }

    static void Handle(World w, Player me, string endpoint, JsonObject req, JsonObject resp)
    {
        string[] path = endpoint.Split('/');
        switch (path[0])
        {
            case "get_player_state":
                me.AddState(resp);
                resp["notifications"] = me.NotificationList();
                resp["pending_battles"] = me.PendingBattles();
                resp["battle_results"] = Slice(me.BattleResults, 0, 20);
                resp["world_state"] = w.WorldState();
                if (!me.LoginReportSent) resp["login_report"] = me.LoginReport();
                me.LoginReportSent = true;
                return;
            case "static_model": resp["static_model"] = w.StaticModel.DeepClone(); return;
            case "static_crafting_model": resp["static_crafting_model"] = w.CraftingModel.DeepClone(); return;
            case "get_map_info": resp["world_state"] = w.WorldState(); return;
            case "get_static_grid": resp["static_grid"] = w.StaticGrid(J.I(req["x"]), J.I(req["y"])); return;
            case "get_grid": resp["dynamic_grid"] = w.DynamicGrid(J.I(req["x"]), J.I(req["y"]), me.Id); return;
            case "get_public_paths": resp["paths"] = w.PublicPaths(J.I(req["region_x"]), J.I(req["region_y"])); return;
            case "get_shrine_tiles":
                resp["shrine_tiles"] = req["region_x"] == null ? w.ShrineTiles(null, null, J.S(req["alliance"]), me.Id)
                    : w.ShrineTiles(J.I(req["region_x"]), J.I(req["region_y"]), null, me.Id);
                return;
            case "kingdom_info":
                JsonObject kingdoms = new JsonObject();
                foreach (JsonNode id in J.Arr(req["ids"])) kingdoms[J.S(id) ?? ""] = w.PlayerById(J.S(id))?.KingdomInfo();
                resp["kingdom_infos"] = kingdoms;
                return;
            case "get_battles": resp["pending_battles"] = me.PendingBattles(); return;
            case "get_battle_results":
                resp["battle_results"] = Slice(me.BattleResults, J.I(req["start_index"]), Math.Max(J.I(req["end_index"]), J.I(req["start_index"]) + 1));
                return;
            case "get_scout_reports": resp["scout_reports"] = new JsonArray(me.ScoutReports.Select(r => r.DeepClone()).ToArray()); return;
            case "commander_breakdown":
                Player owner = w.PlayerById(J.S(req["user_id"])) ?? throw GameError.Unknown("user " + J.S(req["user_id"]));
                resp["commander_info"] = owner.CommanderInfo(J.I(req["commander_id"]));
                return;
            case "alliance":
                bool list = path.Length > 1 && path[1] == "list";
                if (path.Length == 1) CreateAlliance(w, me, J.S(req["alliance_name"]));
                else if (!list) Alliance(w, me, path);
                JsonObject infos = new JsonObject();
                string shown = J.S(me.Kingdom["alliance"]) ?? (path.Length == 3 && path[2] == "join" ? path[1] : null);
                foreach (string id in list ? J.Arr(req["ids"]).Select(i => J.S(i) ?? "") : shown == null ? new string[0] : new[] { shown })
                    infos[id] = w.AllianceInfo(id);
                resp["alliance_infos"] = infos;
                if (list) return;
                break;
            default:
                Change(w, me, path[0], req, resp);
                break;
        }
        me.AddState(resp);
    }

    /// <summary>The requests that change the player's state; the answer then carries the whole state.</summary>
    static void Change(World w, Player me, string endpoint, JsonObject req, JsonObject resp)
    {
        int commander = J.I(req["commander_id"]);
        switch (endpoint)
        {
            case "start_task": me.StartTask(req); break;
            case "awk_task": resp["completed_task"] = me.FinishTask(J.I(req["queue_id"]), J.I(req["task_id"]), false); break;
            case "speedup_task": resp["completed_task"] = me.FinishTask(J.I(req["queue_id"]), J.I(req["task_id"]), true); break;
            case "unlock_queue_slot": me.UnlockQueueSlot(J.I(req["queue_id"])); break;
            case "harvest_district": resp["harvested_resources"] = me.Harvest(req["districts"] as JsonObject ?? new JsonObject()); break;
            case "repair_district": me.RepairDistrict(J.S(req["district_id"]), J.S(req["upgrade_id"])); break;
            case "repair_wall": me.RepairWall(J.S(req["district_id"])); break;
            case "buy_silver": me.BuySilver(J.S(req["resource"]), J.I(req["amount"])); break;
            case "buy_res": me.BuyResources(req["resources"] as JsonObject ?? new JsonObject()); break;
            case "update_sigil": me.Kingdom["sigil"] = J.S(req["sigil"]); break;
            case "claim_reward": me.ClaimReward(J.S(req["reward_id"]), J.S(req["reward_choice"]), J.S(req["notification_id"])); break;
            case "skip_tutorial": me.Kingdom["tutorial_stage"] = int.MaxValue; break;
            case "acknowledge_state": // required -> pending -> none: the move runs
                if (J.I(me.Kingdom["state"]) == 2) me.MoveUpProvince();
                me.Kingdom["state"] = J.I(me.Kingdom["state"]) == 1 ? 2 : 0;
                break;
            case "acknowledge_notifications": me.AcknowledgeNotifications(req["notifications"] as JsonArray); resp["notifications"] = me.NotificationList(); break;
            case "relocate_kingdom_position":
                me.Relocate(J.I(req["tile_x"]), J.I(req["tile_y"]));
                resp["map_state"] = w.DynamicGrid(me.X >= 0 ? me.X / World.RegionSize : -1, me.Y >= 0 ? me.Y / World.RegionSize : -1, me.Id);
                break;
            case "disband_troops": me.Disband(J.I(req["unit_id"]), J.I(req["count"])); break;
            case "unlock_commander": me.UnlockCommander(commander); break;
            case "activate_commander": me.Activate(commander, J.I(req["slot_idx"]), J.B(req["defensive"])); break;
            case "deactivate_commander": me.Deactivate(req["commander_ids"] as JsonArray, J.B(req["defensive"])); break;
            case "update_squad": me.UpdateSquad(J.I(req["squad_id"]), req["troops"] as JsonArray); break;
            case "heal_army": me.Heal(commander); break;
            case "speedup_healing": me.SpeedupHeal(commander, J.I(req["cost"]), J.S(req["currency"])); break;
            case "recall_commander": me.Recall(commander); break;
            case "recall_stationed_squad": me.Recall(J.I(req["squad_id"])); break;
            case "buy_commander_exp": me.BuyExp(commander); break;
            case "insure_kill_streak": me.InsureStreak(commander); break;
            case "create_battle":
                Player target = w.PlayerById(J.S(req["target_user_id"])) ?? throw GameError.Unknown("kingdom " + J.S(req["target_user_id"]));
                if (target == me) throw GameError.State("A kingdom can't attack itself.");
                if (J.Time(target.Kingdom["shield_expiry"]) > w.Now) throw GameError.State(target.Name + " is shielded.");
                me.Deploy(commander, Player.RAID, req["path"], new JsonObject { ["target_id"] = target.Id,
                    ["districts"] = string.Join(",", J.Arr(req["districts"]).Select(J.S)) });
                resp["pending_battles"] = me.PendingBattles();
                break;
            case "initiate_pve_attack":
                JsonNode camp = me.PveTargets.FirstOrDefault(t => J.I(t["position"]["x"]) == J.I(req["x"]) && J.I(t["position"]["y"]) == J.I(req["y"]))
                    ?? throw GameError.Unknown("camp at " + J.I(req["x"]) + ":" + J.I(req["y"]));
                me.Deploy(J.I(req["squad_id"]), Player.PVE, req["path"], new JsonObject { ["target_id"] = J.S(camp["id"]),
                    ["level"] = J.I(camp["level"]).ToString(), ["type"] = J.S(camp["resource_type"]) });
                me.TutorialStep(4);
                resp["pending_battles"] = me.PendingBattles();
                break;
            case "conquer_tile":
                JsonArray points = J.Arr(req["path"]?["points"]);
                if (points.Count == 0) throw GameError.Unknown("path");
                int x = J.I(points[points.Count - 1]["x"]), y = J.I(points[points.Count - 1]["y"]);
                if (w.TileKind(x, y) == 0) throw GameError.Unknown("resource tile or shrine at " + x + ":" + y);
                me.Deploy(J.I(req["squad_id"]), Player.RESOURCE_TILE, req["path"], new JsonObject { ["target_id"] = x + ":" + y, ["x"] = x.ToString(), ["y"] = y.ToString() });
                resp["pending_battles"] = me.PendingBattles();
                break;
            case "initiate_scout":
                Player scouted = w.PlayerById(J.S(req["target_user_id"])) ?? throw GameError.Unknown("kingdom " + J.S(req["target_user_id"]));
                resp["scout_report"] = me.Scout(scouted).DeepClone();
                break;
            case "equip_item": me.Equip(commander, J.I(req["slot"]), J.I(req["item_id"]), J.I(req["item_level"])); break;
            case "unlock_commander_loot_slot": me.RentLootSlot(commander, J.I(req["slot_idx"])); break;
            case "open_chest": me.OpenChest(J.S(req["chest_id"])); break;
            case "collect_loot": me.CollectLoot(commander, req["slots"] as JsonArray); break;
            case "sell_inventory_items": me.SellItems(req["items"] as JsonArray); break;
            case "refine": me.Refine((J.S(req["refine_type"]) ?? "M")[0], J.I(req["refine_id"]), J.I(req["refine_level"])); break;
            case "craft_item": resp["craft_result"] = me.Craft(J.I(req["item_id"]), J.I(req["item_level"]), J.I(req["crafting_stone_level"])); break;
            case "extend_inventory": me.ExtendInventory((J.S(req["inventory_type"]) ?? "I")[0]); break;
            default: throw new GameError(404, "endpoint", "Unknown endpoint " + endpoint + ".");
        }
    }

    static JsonArray Slice(List<JsonObject> list, int start, int end)
    {
        return new JsonArray(list.Skip(Math.Max(0, start)).Take(Math.Max(0, end - start)).Select(r => r.DeepClone()).ToArray());
    }

    static void CreateAlliance(World w, Player me, string name)
    {
        if (me.Kingdom["alliance"] != null) throw GameError.State("The kingdom is in an alliance.");
        JsonObject config = (JsonObject)w.StaticModel["config"]["alliance_config"];
        if (me.Level < J.I(config["alliance_level_min"])) throw GameError.State("The kingdom's level is too low for an alliance.");
        if (string.IsNullOrWhiteSpace(name) || name.Length > J.I(config["alliance_name_limit"])) throw new GameError(14, "invalid", "Bad alliance name.");
        if (w.Alliances.Values.Any(a => J.S(a["name"]) == name)) throw new GameError(13, "invalid", "The alliance name is taken.");
        string id = w.NewId("alliance");
        w.Alliances[id] = new JsonObject { ["name"] = name, ["sigil"] = me.Kingdom["sigil"]?.DeepClone(), ["members"] = new JsonArray(me.Id),
            ["pending_members"] = new JsonArray(), ["shrines"] = new JsonArray(), ["npc"] = false };
        me.Kingdom["alliance"] = id;
        me.Kingdom["last_alliance_join"] = J.Ts(w.Now);
    }

    /// <summary>join, accept, reject, leave, kick: members and pending members of one alliance.</summary>
    static void Alliance(World w, Player me, string[] path)
    {
        string mine = J.S(me.Kingdom["alliance"]);
        if (path.Length == 3 && path[2] == "join")
        {
            if (mine != null) throw GameError.State("The kingdom is in an alliance.");
            JsonObject a = w.Alliances.TryGetValue(path[1], out JsonObject found) ? found : throw GameError.Unknown("alliance " + path[1]);
            if (J.Arr(a["members"]).Count >= J.I(w.StaticModel["config"]["alliance_config"]["alliance_limit"])) throw GameError.State("The alliance is full.");
            if (J.B(a["npc"])) w.JoinAlliance(me, path[1]);
            else if (!J.Arr(a["pending_members"]).Any(m => J.S(m) == me.Id)) ((JsonArray)a["pending_members"]).Add(me.Id);
            return;
        }
        if (mine == null || !w.Alliances.ContainsKey(mine)) throw GameError.State("The kingdom is in no alliance.");
        JsonObject alliance = w.Alliances[mine];
        string who = path.Length > 2 ? path[2] : null;
        JsonArray pending = (JsonArray)alliance["pending_members"];
        switch (path[1])
        {
            case "accept":
            case "reject":
                JsonNode asking = pending.FirstOrDefault(m => J.S(m) == who) ?? throw GameError.Unknown("applicant " + who);
                pending.Remove(asking);
                Player applicant = w.PlayerById(who);
                if (path[1] == "accept" && applicant != null && applicant.Kingdom["alliance"] == null) w.JoinAlliance(applicant, mine);
                applicant?.Notify("alliance_" + path[1], "notification_alliance_" + path[1], new JsonObject { ["alliance"] = J.S(alliance["name"]) });
                break;
            case "leave":
                w.LeaveAlliance(me);
                break;
            case "kick":
                Player kicked = w.PlayerById(who);
                if (kicked == null || J.S(kicked.Kingdom["alliance"]) != mine || kicked == me) throw GameError.Unknown("member " + who);
                w.LeaveAlliance(kicked);
                kicked.Notify("alliance_kicked", "notification_alliance_kicked", new JsonObject { ["alliance"] = J.S(alliance["name"]) });
                break;
            default: throw new GameError(404, "endpoint", "Unknown endpoint alliance/" + path[1] + ".");
        }
    }
}

public sealed partial class World
{
    public void JoinAlliance(Player p, string id)
    {
        ((JsonArray)Alliances[id]["members"]).Add(p.Id);
        p.Kingdom["alliance"] = id;
        p.Kingdom["last_alliance_join"] = J.Ts(Now);
    }

    public void LeaveAlliance(Player p)
    {
        string id = J.S(p.Kingdom["alliance"]);
        JsonArray members = (JsonArray)Alliances[id]["members"];
        members.Remove(members.First(m => J.S(m) == p.Id));
        p.Kingdom["alliance"] = null;
        if (members.Count == 0) Alliances.Remove(id);
    }

    public JsonObject AllianceInfo(string id)
    {
        if (id == null || !Alliances.TryGetValue(id, out JsonObject a)) return null;
        JsonObject info = (JsonObject)a.DeepClone();
        info.Remove("npc");
        info["shrines"] = new JsonArray(J.Arr(a["members"]).SelectMany(m => ShrinesOf(J.S(m))).Select(s => (JsonNode)s).ToArray());
        return info;
    }
}
