// Stand-in for the game server's player state (not the real server): one kingdom per account, kept in memory in the
// JSON shapes that the client's parsers read, and changed by what each request asks. No game rules beyond the
// bookkeeping: costs are taken, queues are counted, timers run, a battle is a plain comparison of troop strength.
using System.Text.Json.Nodes;

namespace StandIn.Servers;

/// <summary>A request the state can't grant; answered as {"errors":[{"code","type","msg"}]}.</summary>
public sealed class GameError : Exception
{
    public readonly int Code;
    public readonly string Type;

    public GameError(int code, string type, string msg) : base(msg) { Code = code; Type = type; }

    public static GameError Resources(string what) { return new GameError(1, "resources", "Not enough " + what + "."); }
    public static GameError QueueFull() { return new GameError(2, "queue", "The queue is full."); }
    public static GameError Unknown(string what) { return new GameError(3, "invalid", "Unknown " + what + "."); }
    public static GameError State(string msg) { return new GameError(4, "state", msg); }
}

public sealed partial class Player
{
    public const int IDLE = 0, TRAVELLING = 1, GATHERING = 3, RETURNING = 4, DEFENDING = 5, HOLDING = 6, LOOT_IDLE = 7;
    public const int RAID = 0, PVE = 1, RESOURCE_TILE = 2;
    public const int RECRUITER = 1, RESEARCHER = 2, BUILDER = 3;
    static readonly string[] ResourceNames = { "food", "wood", "stone", "ore", "silver" };

    readonly World W;
    public readonly string Id;
    public readonly JsonObject Kingdom, Resources, Districts, Military, Inventory, Blacksmith, BuffGroups;
    public readonly List<JsonObject> Tasks = new List<JsonObject>();
    public readonly List<JsonObject> Notifications = new List<JsonObject>();
    public readonly List<JsonObject> BattleResults = new List<JsonObject>();
    public readonly List<JsonObject> ScoutReports = new List<JsonObject>();
    public JsonArray PveTargets = new JsonArray();
    public bool LoginReportSent;
    int _taskId;

    public Player(World world, string id, string name, int index)
    {
        W = world;
        Id = id;
        JsonObject t = (JsonObject)world.Load("new_player.json");
        Kingdom = (JsonObject)t["kingdom"];
        Resources = (JsonObject)t["resources"];
        Districts = (JsonObject)t["districts"];
        Military = (JsonObject)t["military"];
        Inventory = (JsonObject)t["inventory"];
        Blacksmith = (JsonObject)t["blacksmith"];
        BuffGroups = (JsonObject)t["buff_groups"];
        string now = J.Ts(W.Now);
        Kingdom["name"] = name;
        Kingdom["_id"] = id;
        Kingdom["shield_expiry"] = now;
        Kingdom["protected"] = false;
        Kingdom["last_moved"] = J.Ts(W.Now.AddDays(-1));
        Kingdom["last_alliance_join"] = J.Ts(W.Now.AddDays(-1));
        Kingdom["last_harvest_time"] = now;
        if (W.NewPlayersPastTutorial) Kingdom["tutorial_stage"] = int.MaxValue;
        OfferObjective(1, false);
        PlaceOnGrid(0, index);
        foreach (KeyValuePair<string, JsonNode> d in Districts)
            if (d.Value["date_modified"] != null) d.Value["date_modified"] = now;
        Notifications.Add(new JsonObject { ["id"] = "welcome", ["message"] = "notification_welcome", ["timestamp"] = now,
            ["attributes"] = new JsonObject { ["kingdom"] = name }, ["uuid"] = W.NewSecret() });
        NewPveTargets();
    }

    public string Name { get { return J.S(Kingdom["name"]); } }
    public int X { get { return J.I(Kingdom["location"]["x"]); } }
    public int Y { get { return J.I(Kingdom["location"]["y"]); } }
    public int Level { get { return J.I(Kingdom["level"]); } }
    JsonObject Race { get { return (JsonObject)W.StaticModel["race_specs"][J.S(Kingdom["race_spec"])]; } }
    JsonObject Config { get { return (JsonObject)W.StaticModel["config"]; } }

    #region Sync

    /// <summary>The models a state change answers with; the sync adds notifications, battles and the login report.</summary>
    public void AddState(JsonObject response)
    {
        JsonObject resources = (JsonObject)Resources.DeepClone();
        JsonObject purchase = new JsonObject();
        foreach (string r in new[] { "silver", "food", "wood", "stone", "ore" })
        {
            JsonArray tiers = new JsonArray();
            int cap = J.I(Resources["resource_caps"][r]);
            foreach (double pct in new[] { 0.1, 0.5, 1.0 })
                tiers.Add(new JsonObject { ["pct"] = pct, ["resources_to_fill"] = (int)(cap * pct), ["gold_cost"] = Math.Max(1, (int)(cap * pct) / 100) });
            purchase[r] = tiers;
        }
        resources["gold_purchase"] = purchase;
        response["kingdom"] = Kingdom.DeepClone();
        response["resources"] = resources;
        response["districts"] = Districts.DeepClone();
        response["military"] = Military.DeepClone();
        JsonObject tasks = new JsonObject();
        foreach (JsonObject task in Tasks)
        {
            JsonObject copy = (JsonObject)task.DeepClone();
            copy.Remove("queue");
            tasks[J.I(task["queue"]) + ":" + J.I(task["task_id"])] = copy;
        }
        response["pending_tasks"] = tasks;
        response["inventory"] = Inventory.DeepClone();
        response["blacksmith"] = Blacksmith.DeepClone();
        response["buff_groups"] = BuffGroups.DeepClone();
        response["pve_targets"] = new JsonObject { ["user_id"] = Id, ["targets"] = PveTargets.DeepClone() };
    }

    public JsonArray NotificationList()
    {
        return new JsonArray(Notifications.Select(n => n.DeepClone()).ToArray());
    }

    #endregion

    #region Resources

    public int Res(string name) { return J.I(Resources[name == "timber" ? "wood" : name]); }

    public void AddRes(string name, int amount)
    {
        name = name == "timber" ? "wood" : name;
        int value = Res(name) + amount;
        JsonNode cap = Resources["resource_caps"][name];
        if (amount > 0 && cap != null) value = Math.Min(value, Math.Max(J.I(cap), Res(name)));
        Resources[name] = value;
    }

    /// <summary>Takes the costs (keys as the static model names them: wood_cost, ore_cost...) or throws when one is short.</summary>
    public void Pay(JsonNode spec, int times = 1, double share = 1.0)
    {
        Dictionary<string, int> cost = new Dictionary<string, int>();
        foreach (string r in ResourceNames)
        {
            int amount = (int)Math.Ceiling(J.D(spec[r + "_cost"]) * times * share);
            if (amount > 0) cost[r] = amount;
        }
        foreach (KeyValuePair<string, int> c in cost)
            if (Res(c.Key) < c.Value) throw GameError.Resources(c.Key);
        foreach (KeyValuePair<string, int> c in cost) Resources[c.Key] = Res(c.Key) - c.Value;
    }

    public void PayGold(int gold)
    {
        if (gold < 0 || Res("premium_currency") < gold) throw GameError.Resources("gold");
        Resources["premium_currency"] = Res("premium_currency") - gold;
    }

    public void PaySilver(int silver)
    {
        if (silver < 0 || Res("silver") < silver) throw GameError.Resources("silver");
        Resources["silver"] = Res("silver") - silver;
    }

    public void AddXp(int xp)
    {
        long total = J.L(Kingdom["xp"]) + xp;
        Kingdom["xp"] = total;
        while (total >= J.L(Kingdom["level_end_xp"]))
        {
            long end = J.L(Kingdom["level_end_xp"]);
            Kingdom["level"] = Level + 1;
            Kingdom["level_start_xp"] = end;
            Kingdom["level_end_xp"] = end * 2;
            // The level's entry in the static model gives its gold. A level that starts the static model's next province (its world band)
            // makes the province move due, to that band's world.
            int gold = J.I(J.Arr(W.StaticModel["levels"]).FirstOrDefault(l => J.I(l["level"]) == Level)?["premium_currency"]);
            AddRes("premium_currency", gold);
            bool province = J.Arr(Config["map_config"]["world_bands"]).Skip(1).Any(b => J.I(b["0000"]) == Level);
            if (province) Kingdom["state"] = 1;
            Notify(province ? "province_up" : "level_up", province ? "notification_province_up" : "notification_level_up", new JsonObject { ["level"] = Level.ToString(),
                ["premium_currency"] = gold.ToString(), ["world_x"] = Band().ToString(), ["world_y"] = "0" });
        }
    }

    /// <summary>The index of the static model's world band (province) that the kingdom's level is in: its world is the map's world at that x.</summary>
    int Band() { return Math.Max(0, J.Arr(Config["map_config"]["world_bands"]).Count(b => J.I(b["0000"]) <= Level) - 1); }

    /// <summary>The province move runs: the kingdom goes to the first free tile of the kingdom grid in its band's world.</summary>
    public void MoveUpProvince()
    {
        int size = J.I(W.StaticModel["map_data"]["world_size"]);
        if (X / size == Band()) return;
        PlaceOnGrid(Band() * size, 0);
        W.MapChanged = W.Now;
        NewPveTargets();
    }

    /// <summary>The kingdom goes to the first free tile of the kingdom grid (every 8th tile) of the world at x0, from that index on.</summary>
    void PlaceOnGrid(int x0, int index)
    {
        while (!W.IsFreeTile(x0 + 8 + index % 7 * 8, 8 + index / 7 % 7 * 8)) index++;
        Kingdom["location"] = J.Point(x0 + 8 + index % 7 * 8, 8 + index / 7 % 7 * 8);
    }

    /// <summary>Harvests every named producer district: what it made since it was last emptied goes to the stock.</summary>
    public JsonObject Harvest(JsonObject districts)
    {
        JsonObject harvested = new JsonObject();
        foreach (KeyValuePair<string, JsonNode> entry in districts)
        {
            JsonObject d = District(entry.Key);
            if (d["production_per_ms"] == null) throw GameError.State(entry.Key + " produces nothing.");
            int made = Produced(d);
            string res = entry.Key.Replace("_PRODUCTION", "").ToLowerInvariant();
            int before = Res(res);
            AddRes(res == "timber" ? "wood" : res, made);
            int taken = Res(res) - before;
            d["item_count"] = made - taken;
            d["date_modified"] = J.Ts(W.Now);
            harvested[entry.Key] = new JsonObject { ["harvest_amount"] = taken };
            if (entry.Key == "TIMBER_PRODUCTION") TutorialStep(0);
        }
        Kingdom["last_harvest_time"] = J.Ts(W.Now);
        return harvested;
    }

    int Produced(JsonObject d)
    {
        double ms = (W.Now - J.Time(d["date_modified"])).TotalMilliseconds;
        return (int)Math.Min(J.D(d["item_cap"]), Math.Floor(J.D(d["item_count"]) + ms * J.D(d["production_per_ms"])));
    }

    public void BuySilver(string resource, int amount)
    {
        double exchange = 0;
        foreach (JsonNode rate in J.Arr(W.StaticModel["market_config"]["rates"]))
            if (J.Arr(rate["amounts"]).Any(a => J.I(a) == amount)) exchange = J.D(rate["exchange"]);
        if (exchange <= 0) throw GameError.Unknown("trade amount " + amount);
        if (Res(resource) < amount) throw GameError.Resources(resource);
        Resources[resource == "timber" ? "wood" : resource] = Res(resource) - amount;
        AddRes("silver", (int)(amount * exchange));
    }

    public void BuyResources(JsonObject request)
    {
        foreach (KeyValuePair<string, JsonNode> entry in request)
        {
            JsonObject state = new JsonObject();
            AddState(state);
            JsonArray tiers = state["resources"]["gold_purchase"][entry.Key] as JsonArray;
            int index = J.I(entry.Value);
            if (tiers == null || index < 0 || index >= tiers.Count) throw GameError.Unknown("purchase " + entry.Key);
            PayGold(J.I(tiers[index]["gold_cost"]));
            AddRes(entry.Key, J.I(tiers[index]["resources_to_fill"]));
        }
    }

    #endregion

    #region Districts and tasks

    public JsonObject District(string id)
    {
        JsonObject d = id == null ? null : Districts[id] as JsonObject;
        if (d == null) throw GameError.Unknown("district " + id);
        return d;
    }

    JsonObject UpgradeSpec(string districtId, int upgradeId, out string name)
    {
        JsonObject upgrades = (JsonObject)W.StaticModel["district_specs"][districtId]?["upgrades"];
        foreach (KeyValuePair<string, JsonNode> u in upgrades ?? new JsonObject())
            if (J.I(u.Value["id"]) == upgradeId) { name = u.Key; return (JsonObject)u.Value; }
        throw GameError.Unknown("upgrade " + upgradeId + " of " + districtId);
    }

    JsonObject UnitSpec(int id)
    {
        JsonNode spec = J.Arr(Race["military"]["unit_specs"]).FirstOrDefault(u => J.I(u["id"]) == id);
        if (spec == null) throw GameError.Unknown("unit " + id);
        return (JsonObject)spec;
    }

    int Slots(int queue)
    {
        return J.I(Kingdom[queue == BUILDER ? "num_builders" : queue == RECRUITER ? "num_recruiters" : "num_researchers"]);
    }

    public void StartTask(JsonObject req)
    {
        int queue = J.I(req["queue_id"]), item = J.I(req["item_id"]), itemType = J.I(req["item_type"]);
        int amount = Math.Max(1, J.I(req["amount"]));
        string districtId = J.S(req["district_id"]);
        District(districtId);
        if (queue < RECRUITER || queue > BUILDER) throw GameError.Unknown("queue " + queue);
        if (Tasks.Count(t => J.I(t["queue"]) == queue) >= Slots(queue)) throw GameError.QueueFull();
        int duration;
        if (queue == BUILDER)
        {
            string name;
            JsonObject spec = UpgradeSpec(districtId, item, out name);
            JsonArray done = (JsonArray)Districts[districtId]["completed_upgrades"];
            string prereq = J.S(W.StaticModel["district_specs"][districtId]["upgrade_dag"][name]);
            if (done.Any(u => J.S(u) == name) || Tasks.Any(t => J.I(t["queue"]) == BUILDER && J.S(t["district_name"]) == districtId && J.I(t["item_id"]) == item))
                throw GameError.State(name + " is built or being built.");
            if (prereq != null && !done.Any(u => J.S(u) == prereq)) throw GameError.State(name + " needs " + prereq + ".");
            Pay(spec);
            duration = J.I(spec["duration"]);
        }
        else if (queue == RECRUITER)
        {
            JsonObject spec = UnitSpec(item);
            if (!J.B(Military["troop_pool"][item.ToString()]?["unlocked"])) throw GameError.State("Unit " + item + " is locked.");
            Pay(spec, amount);
            duration = (int)Math.Ceiling(J.D(spec["build_points"]) * amount * J.D(Config["ms_per_build_point"]) / 1000.0);
        }
        else if (itemType == 1)
        {
            JsonNode spec = J.Arr(Race["military"]["equipment"]).FirstOrDefault(e => J.I(e["id"]) == item);
            if (spec == null) throw GameError.Unknown("equipment " + item);
            JsonArray owned = (JsonArray)Military["equipment"][J.I(spec["unit_id"]).ToString()];
            if (owned.Any(e => J.I(e) == item) || Tasks.Any(t => J.I(t["queue"]) == RESEARCHER && J.I(t["item_id"]) == item))
                throw GameError.State("Equipment " + item + " is researched or being researched.");
            PaySilver(J.I(spec["silver_cost"]));
            duration = J.I(spec["research_time"]);
        }
        else
        {
            JsonNode spec = W.CraftingModel["item_specs"][item.ToString()];
            if (spec == null) throw GameError.Unknown("item " + item);
            if (J.Arr(Blacksmith["researched_items"]).Any(e => J.I(e) == item)) throw GameError.State("Item " + item + " is researched.");
            PaySilver(J.I(spec["research_cost"]));
            duration = J.I(spec["research_time"]);
        }
        Tasks.Add(new JsonObject { ["queue"] = queue, ["task_id"] = ++_taskId, ["item_id"] = item, ["item_type"] = itemType,
            ["item_count"] = amount, ["district_name"] = districtId, ["duration"] = duration, ["start_time"] = J.Ts(W.Now) });
        if (queue != RESEARCHER) TutorialStep(queue == BUILDER ? 1 : 3);
    }

    JsonObject Task(int queue, int taskId)
    {
        JsonObject task = Tasks.FirstOrDefault(t => J.I(t["queue"]) == queue && J.I(t["task_id"]) == taskId);
        if (task == null) throw GameError.Unknown("task " + taskId);
        return task;
    }

    double Remaining(JsonObject task)
    {
        return Math.Max(0, (J.Time(task["start_time"]).AddSeconds(J.D(task["duration"])) - W.Now).TotalSeconds);
    }

    /// <summary>Collects a finished task (awk_task), or with gold one that is still running (speedup_task).</summary>
    public JsonObject FinishTask(int queue, int taskId, bool speedup)
    {
        JsonObject task = Task(queue, taskId);
        double remaining = Remaining(task);
        if (!speedup && remaining > 0) throw GameError.State("The task is not finished.");
        if (speedup)
        {
            JsonObject s = (JsonObject)Config["speedup_config"];
            double rate = J.D(s[queue == RECRUITER ? "spawn_cost" : queue == RESEARCHER ? "equipment_cost" : "tier_1_upgrade_cost"]);
            // The first payment_time_limit seconds are free; only the rest is charged (as the client shows the cost).
            PayGold((int)Math.Ceiling(Math.Max(0, remaining - J.D(Config["payment_time_limit"])) * rate));
        }
        Tasks.Remove(task);
        if (speedup && queue == BUILDER) TutorialStep(2);
        int item = J.I(task["item_id"]);
        string districtId = J.S(task["district_name"]);
        if (queue == BUILDER) CompleteUpgrade(districtId, item);
        else if (queue == RECRUITER)
        {
            JsonObject pool = (JsonObject)Military["troop_pool"][item.ToString()];
            pool["count"] = J.I(pool["count"]) + J.I(task["item_count"]);
        }
        else if (J.I(task["item_type"]) == 1)
        {
            JsonNode spec = J.Arr(Race["military"]["equipment"]).First(e => J.I(e["id"]) == item);
            ((JsonArray)Military["equipment"][J.I(spec["unit_id"]).ToString()]).Add(item);
        }
        else ((JsonArray)Blacksmith["researched_items"]).Add(item);
        AddXp(20);
        JsonObject done = (JsonObject)task.DeepClone();
        done.Remove("queue");
        return done;
    }

    void CompleteUpgrade(string districtId, int item)
    {
        string name;
        JsonObject spec = UpgradeSpec(districtId, item, out name);
        JsonObject d = District(districtId);
        ((JsonArray)d["completed_upgrades"]).Add(name);
        if (name.Contains("WALL"))
        {
            JsonObject wall = (JsonObject)Military["walls"][districtId];
            if (wall != null)
            {
                wall["level"] = J.I(wall["level"]) + 1;
                wall["online"] = true;
                wall["troop_count"] = J.I(SpecMod(spec, "wall_troop_count"));
            }
        }
        else if (name.StartsWith("TOWER_lvl_")) Kingdom["watchtower_level"] = int.Parse(name.Substring("TOWER_lvl_".Length));
        else if (d["production_per_ms"] != null)
        {
            d["item_count"] = Produced(d);
            d["date_modified"] = J.Ts(W.Now);
            d["production_per_ms"] = J.D(d["production_per_ms"]) * 1.25;
            if (SpecMod(spec, "item_cap") > 0) d["item_cap"] = (int)SpecMod(spec, "item_cap");
            if (SpecMod(spec, "worker_cap") > 0) d["worker_cap"] = (int)SpecMod(spec, "worker_cap");
        }
        CompleteObjectives(name);
        foreach (JsonNode unit in J.Arr(spec["abilities"]))
        {
            JsonObject pool = Military["troop_pool"][J.I(unit).ToString()] as JsonObject;
            if (pool != null) pool["unlocked"] = true;
        }
        Kingdom["build_rating"] = J.I(Kingdom["build_rating"]) + 5;
        AddXp(30);
    }

    static double SpecMod(JsonObject spec, string mod)
    {
        JsonNode m = J.Arr(spec["mods"]).FirstOrDefault(x => J.S(x["mod_id"]) == mod);
        return m == null ? 0 : J.D(m["value"]);
    }

    public void UnlockQueueSlot(int queue)
    {
        string key = queue == BUILDER ? "num_builders" : queue == RECRUITER ? "num_recruiters" : queue == RESEARCHER ? "num_researchers" : null;
        if (key == null) throw GameError.Unknown("queue " + queue);
        int owned = J.I(Kingdom[key]);
        if (owned >= J.I(Config[key.Replace("num_", "max_")])) throw GameError.State("All slots of the queue are unlocked.");
        PayGold(J.I(J.At(Config["queue_slot_pricing"], owned)));
        Kingdom[key] = owned + 1;
    }

    public void RepairDistrict(string districtId, string upgrade)
    {
        JsonArray damaged = (JsonArray)District(districtId)["damaged_upgrades"];
        JsonNode entry = damaged.FirstOrDefault(u => J.S(u) == upgrade);
        if (entry == null) throw GameError.State(upgrade + " is not damaged.");
        PaySilver(10);
        damaged.Remove(entry);
    }

    public void RepairWall(string districtId)
    {
        District(districtId);
        JsonObject wall = (JsonObject)Military["walls"][districtId];
        if (wall == null) throw GameError.Unknown("wall of " + districtId);
        if (J.B(wall["online"])) throw GameError.State("The wall of " + districtId + " is standing.");
        // A fortieth of the latest built wall's stone and timber, as the client's repair markers show.
        string latest = J.Arr(District(districtId)["completed_upgrades"]).Select(u => J.S(u)).Where(u => u.Contains("WALL")).OrderBy(u => u, StringComparer.Ordinal).LastOrDefault();
        if (latest == null) throw GameError.State("No wall is built in " + districtId + ".");
        JsonNode spec = W.StaticModel["district_specs"][districtId]["upgrades"][latest];
        Pay(new JsonObject { ["stone_cost"] = J.I(spec["stone_cost"]) / 40, ["wood_cost"] = J.I(spec["wood_cost"]) / 40 });
        wall["online"] = true;
    }

    #endregion

    #region Rewards and kingdom

    public void ClaimReward(string rewardId, string choice, string notification)
    {
        JsonObject unclaimed = (JsonObject)Kingdom["unclaimed_rewards"];
        JsonObject objectives = Kingdom["current_objectives"]?["objectives"] as JsonObject;
        JsonNode reward = null;
        if (unclaimed[rewardId] != null)
        {
            reward = unclaimed[rewardId]["choices"][choice ?? ""] ?? ((JsonObject)unclaimed[rewardId]["choices"]).Select(c => c.Value).FirstOrDefault();
            if (reward == null) throw GameError.Unknown("reward choice " + choice);
            reward = reward.DeepClone();
            unclaimed.Remove(rewardId);
        }
        else if (objectives != null)
        {
            KeyValuePair<string, JsonNode> o = objectives.FirstOrDefault(x => J.S(x.Value["reward_id"]) == rewardId);
            if (o.Value == null) throw GameError.Unknown("reward " + rewardId);
            reward = o.Value["reward"].DeepClone();
            objectives.Remove(o.Key);
            OfferObjective(J.I(o.Value["qid"]) + 1, true);
        }
        else throw GameError.Unknown("reward " + rewardId);
        AddRes("premium_currency", J.I(reward["premium_amount"]));
        foreach (string r in ResourceNames) AddRes(r, J.I(reward[r + "_amount"]));
        AddXp(J.I(reward["xp_amount"]));
        if (notification != null) Notifications.RemoveAll(n => J.S(n["uuid"]) == notification);
    }

    /// <summary>
    /// The static model's objective of that qid (objective_spec: the stand-in's quests in their order, each naming the upgrade that
    /// completes it) becomes a current objective, told by new_objectives when asked; one whose upgrade is built already is completed.
    /// </summary>
    void OfferObjective(int qid, bool notify)
    {
        KeyValuePair<string, JsonNode> spec = ((JsonObject)W.StaticModel["objective_spec"]).FirstOrDefault(o => J.I(o.Value["qid"]) == qid);
        if (spec.Value == null) return;
        Kingdom["current_objectives"]["objectives"][spec.Key] = new JsonObject { ["objective_id"] = spec.Key, ["qid"] = qid,
            ["character"] = J.S(spec.Value["character"]), ["reward_id"] = null, ["reward"] = spec.Value["reward"].DeepClone() };
        if (notify) Notify("new_objectives", "notification_new_objectives", new JsonObject { ["objective_id"] = spec.Key });
        string upgrade = J.S(spec.Value["upgrade"]);
        if (Districts.Any(d => J.Arr(d.Value["completed_upgrades"]).Any(u => J.S(u) == upgrade))) CompleteObjectives(upgrade);
    }

    /// <summary>The current objectives that name this upgrade are completed: their rewards can be claimed.</summary>
    void CompleteObjectives(string upgrade)
    {
        foreach (KeyValuePair<string, JsonNode> o in (JsonObject)Kingdom["current_objectives"]["objectives"])
            if (o.Value["reward_id"] == null && J.S(W.StaticModel["objective_spec"][o.Key]?["upgrade"]) == upgrade)
            {
                o.Value["reward_id"] = o.Key;
                Notify("objective_complete", "notification_objective_complete", new JsonObject { ["objective_id"] = o.Key });
            }
    }

    /// <summary>
    /// The player has done what a stage of the tutorial (TutorialManager.CreateTree) waits for: harvested timber (0), started a
    /// building (1), sped it up (2), started recruits (3), sent an army on a camp (4). The next stage's bit of tutorial_stage is
    /// set; the last step ends the tutorial (all bits, as skip_tutorial).
    /// </summary>
    public void TutorialStep(int step)
    {
        if (J.I(Kingdom["tutorial_stage"]) == (1 << step) - 1) Kingdom["tutorial_stage"] = step == 4 ? int.MaxValue : (1 << (step + 1)) - 1;
    }

    public void AcknowledgeNotifications(JsonArray uuids)
    {
        HashSet<string> ids = new HashSet<string>(J.Arr(uuids).Select(J.S));
        Notifications.RemoveAll(n => ids.Contains(J.S(n["uuid"])));
    }

    public void Notify(string id, string message, JsonObject attributes)
    {
        Notifications.Add(new JsonObject { ["id"] = id, ["message"] = message, ["timestamp"] = J.Ts(W.Now),
            ["attributes"] = attributes ?? new JsonObject(), ["uuid"] = W.NewSecret() });
    }

    public void Relocate(int x, int y)
    {
        if (!W.IsFreeTile(x, y)) throw GameError.State("Tile " + x + ":" + y + " is not free.");
        PayGold(J.I(Config["move_kingdom_cost"]));
        Kingdom["location"] = J.Point(x, y);
        Kingdom["last_moved"] = J.Ts(W.Now);
        W.MapChanged = W.Now;
        NewPveTargets();
    }

    void NewPveTargets()
    {
        PveTargets = new JsonArray();
        string[] kinds = { "FOOD", "WOOD", "STONE", "ORE" };
        int[][] offsets = { new[] { 3, 1 }, new[] { -2, 3 }, new[] { 1, -3 } };
        for (int i = 0; i < offsets.Length; i++)
            PveTargets.Add(new JsonObject { ["id"] = W.NewId("camp"), ["position"] = J.Point(X + offsets[i][0], Y + offsets[i][1]),
                ["level"] = i + 1, ["resource_type"] = kinds[(X + Y + i) % kinds.Length], ["loot_tier"] = 1, ["chance_loot_level"] = 1, ["loot_time"] = J.Ts(W.Now) });
    }

    public JsonObject KingdomInfo()
    {
        return new JsonObject { ["position"] = Kingdom["location"].DeepClone(), ["shrines"] = new JsonArray(W.ShrinesOf(Id).Select(s => (JsonNode)s).ToArray()),
            ["realm_towers"] = new JsonArray(), ["kingdom_name"] = Name, ["build_rating"] = J.I(Kingdom["build_rating"]),
            ["sigil"] = Kingdom["sigil"]?.DeepClone(), ["shield_expiry"] = J.S(Kingdom["shield_expiry"]), ["level"] = Level,
            ["alliance"] = Kingdom["alliance"]?.DeepClone(), ["protected"] = J.B(Kingdom["protected"]),
            ["longest_kill_streak"] = J.I(Kingdom["longest_kill_streak"]), ["battle_rating"] = BattleRating() };
    }

    public int BattleRating() { return 1000 + 10 * BattleResults.Count(r => J.S(r["winner"]) == Id) - 10 * BattleResults.Count(r => J.S(r["winner"]) != Id); }

    #endregion
}
