// Stand-in for the game server's military and items (not the real server): commanders, squads, marches, battles,
// scouting, loot and the blacksmith's inventory, as bookkeeping on the player's JSON state. A battle is decided by
// comparing summed troop attack; its report is a plain record of that. A craft succeeds by its recipe's chance, spread evenly
// over the player's crafts.
using System.Text.Json.Nodes;

namespace StandIn.Servers;

public sealed partial class Player
{
    readonly Dictionary<int, Dictionary<string, int>> _carried = new Dictionary<int, Dictionary<string, int>>();
    double _craftLuck;

    #region Commanders

    public JsonArray Commanders { get { return (JsonArray)Military["commanders"]; } }

    public JsonObject Commander(int id)
    {
        JsonObject c = Commanders.FirstOrDefault(x => J.I(x["id"]) == id) as JsonObject;
        if (c == null) throw GameError.Unknown("commander " + id);
        return c;
    }

    JsonObject CommanderLevel(int exp)
    {
        JsonObject level = null;
        foreach (JsonNode l in J.Arr(Race["commander_levels"]))
            if (exp >= J.I(l["required_xp"])) level = (JsonObject)l;
        return level;
    }

    JsonObject NextCommanderLevel(int exp)
    {
        return J.Arr(Race["commander_levels"]).FirstOrDefault(l => J.I(l["required_xp"]) > exp) as JsonObject;
    }

    void RefreshCommander(JsonObject c)
    {
        int exp = J.I(c["exp"]);
        JsonObject next = NextCommanderLevel(exp);
        int nextXp = next == null ? exp : J.I(next["required_xp"]);
        c["level_up_cost"] = new JsonObject { ["gold_cost"] = Math.Max(1, (nextXp - exp) / 10), ["can_buy"] = next != null && exp >= nextXp * J.D(W.StaticModel["military_config"]["exp_purchase_threshold"]),
            ["next_level_xp"] = nextXp };
        int injured = J.Arr(c["army"]["troops"]).Sum(t => (int)J.D(t["injured_count"]));
        // The army lists every slot its level opens; an empty one holds unit 0 (the client shows slots past the list as locked).
        for (int i = J.Arr(c["army"]["troops"]).Count; i < J.I(CommanderLevel(exp)["slots"]); i++) ((JsonArray)c["army"]["troops"]).Add(EmptySlot());
        c["is_injured"] = injured > 0 && !J.B(c["is_healing"]);
        c["healing_costs"] = new JsonObject { ["food_cost"] = injured * 5, ["wood_cost"] = 0, ["silver_cost"] = injured * 2, ["ore_cost"] = 0, ["time"] = injured * 10 };
    }

    public void UnlockCommander(int id)
    {
        JsonNode spec = J.Arr(Race["commanders"]).FirstOrDefault(c => J.I(c["id"]) == id);
        if (spec == null) throw GameError.Unknown("commander " + id);
        if (Commanders.Any(c => J.I(c["id"]) == id)) throw GameError.State("Commander " + id + " is unlocked.");
        PaySilver(J.I(spec["cost"]));
        JsonObject c = new JsonObject { ["id"] = id, ["exp"] = J.I(Race["commander_levels"][0]["required_xp"]),
            ["army"] = new JsonObject { ["name"] = "army_" + id, ["troops"] = new JsonArray() }, ["state"] = IDLE,
            ["deployment_data"] = null, ["is_injured"] = false, ["is_healing"] = false };
        RefreshCommander(c);
        Commanders.Add(c);
        Military["kill_streaks"]["commander_streaks"][id.ToString()] = new JsonArray();
        Military["kill_streaks"]["insurance_costs"][id.ToString()] = 50;
        JsonObject slots = (JsonObject)((JsonObject)W.Load("new_player.json")["inventory"]["commander_loot_slots"]["1"]).DeepClone();
        Inventory["commander_loot_slots"][id.ToString()] = slots;
        Inventory["commander_inventories"][id.ToString()] = W.Load("new_player.json")["inventory"]["commander_inventories"]["1"].DeepClone();
    }

    public void Activate(int id, int slot, bool defensive)
    {
        JsonObject c = Commander(id);
        if (J.I(c["state"]) != IDLE && J.I(c["state"]) != DEFENDING) throw GameError.State("Commander " + id + " is away.");
        JsonArray roster = (JsonArray)(defensive ? Military["defences"]["commander_roster"] : Military["commander_roster"]);
        if (slot < 0 || slot >= roster.Count || J.I(roster[slot]) == -1) throw GameError.Unknown("roster slot " + slot);
        // The commanders screen adds to the roster at slot 0: a taken offensive slot means the first free one.
        if (!defensive && J.I(roster[slot]) != 0 && J.I(roster[slot]) != id) slot = roster.Select(J.I).ToList().IndexOf(0);
        if (slot < 0) throw GameError.State("The roster is full.");
        // A defender stays on the offensive roster (the HUD's commanders bar picks defenders among its roster slots).
        RemoveFromRosters(id, defensive);
        roster[slot] = id;
        c["state"] = defensive ? DEFENDING : IDLE;
    }

    public void Deactivate(JsonArray ids, bool defensive)
    {
        foreach (JsonNode idNode in J.Arr(ids))
        {
            JsonObject c = Commander(J.I(idNode));
            JsonArray roster = (JsonArray)(defensive ? Military["defences"]["commander_roster"] : Military["commander_roster"]);
            int slot = roster.Select(J.I).ToList().IndexOf(J.I(idNode));
            if (slot < 0) throw GameError.State("Commander " + J.I(idNode) + " is not in the roster.");
            if (!defensive && J.I(c["state"]) != IDLE) throw GameError.State("Commander " + J.I(idNode) + " is away.");
            roster[slot] = 0;
            if (defensive) c["state"] = IDLE;
        }
    }

    void RemoveFromRosters(int id, bool defensiveOnly)
    {
        foreach (JsonArray roster in new[] { (JsonArray)Military["commander_roster"], (JsonArray)Military["defences"]["commander_roster"] }.Skip(defensiveOnly ? 1 : 0))
            for (int i = 0; i < roster.Count; i++)
                if (J.I(roster[i]) == id) roster[i] = 0;
    }

    /// <summary>Puts the squad's troops back in the pool and takes the new ones out of it, within the level's slots and army points.</summary>
    public void UpdateSquad(int id, JsonArray troops)
    {
        JsonObject c = Commander(id);
        if (J.I(c["state"]) != IDLE && J.I(c["state"]) != DEFENDING) throw GameError.State("Commander " + id + " is away.");
        JsonObject level = CommanderLevel(J.I(c["exp"]));
        Dictionary<int, int> pool = new Dictionary<int, int>();
        foreach (KeyValuePair<string, JsonNode> p in (JsonObject)Military["troop_pool"]) pool[int.Parse(p.Key)] = J.I(p.Value["count"]);
        foreach (JsonNode t in Troops(c)) pool[J.I(t["unit_id"])] += J.I(t["count"]);
        JsonArray army = new JsonArray();
        int points = 0;
        foreach (JsonNode t in J.Arr(troops))
        {
            int unit = J.I(t["unit_id"]), count = J.I(t["count"]);
            if (unit <= 0 || count <= 0) { army.Add(EmptySlot()); continue; }
            if (!pool.ContainsKey(unit)) throw GameError.Unknown("unit " + unit);
            if (pool[unit] < count) throw GameError.Resources("troops of unit " + unit);
            pool[unit] -= count;
            points += J.I(UnitSpec(unit)["army_points"]) * count;
            army.Add(new JsonObject { ["unit_id"] = unit, ["count"] = count, ["injured_count"] = 0 });
        }
        if (army.Count > J.I(level["slots"])) throw GameError.State("The squad has more slots than its level allows.");
        if (points > J.I(level["army_points"])) throw GameError.State("The squad has more army points than its level allows.");
        foreach (KeyValuePair<int, int> p in pool) Military["troop_pool"][p.Key.ToString()]["count"] = p.Value;
        c["army"]["troops"] = army;
        RefreshCommander(c);
    }

    public void Disband(int unit, int count)
    {
        JsonObject pool = Military["troop_pool"][unit.ToString()] as JsonObject;
        if (pool == null) throw GameError.Unknown("unit " + unit);
        if (count <= 0 || J.I(pool["count"]) < count) throw GameError.Resources("troops of unit " + unit);
        pool["count"] = J.I(pool["count"]) - count;
    }

    public void Heal(int id)
    {
        JsonObject c = Commander(id);
        if (!J.B(c["is_injured"])) throw GameError.State("Commander " + id + " is not injured.");
        Pay(c["healing_costs"]);
        c["is_healing"] = true;
        c["heal_start_time"] = J.Ts(W.Now);
        c["heal_finish_time"] = J.Ts(W.Now.AddSeconds(J.D(c["healing_costs"]["time"])));
        c["is_injured"] = false;
    }

    public void SpeedupHeal(int id, int cost, string currency)
    {
        JsonObject c = Commander(id);
        if (!J.B(c["is_healing"])) throw GameError.State("Commander " + id + " is not healing.");
        if (currency == "silver") PaySilver(cost); else PayGold(cost);
        FinishHealing(c);
    }

    void FinishHealing(JsonObject c)
    {
        foreach (JsonNode t in J.Arr(c["army"]["troops"]))
        {
            t["count"] = J.I(t["count"]) + (int)J.D(t["injured_count"]);
            t["injured_count"] = 0;
        }
        c["is_healing"] = false;
        c.Remove("heal_start_time");
        c.Remove("heal_finish_time");
        RefreshCommander(c);
    }

    public void BuyExp(int id)
    {
        JsonObject c = Commander(id);
        if (!J.B(c["level_up_cost"]["can_buy"])) throw GameError.State("Commander " + id + " can't buy experience yet.");
        PayGold(J.I(c["level_up_cost"]["gold_cost"]));
        c["exp"] = J.I(c["level_up_cost"]["next_level_xp"]);
        RefreshCommander(c);
    }

    public void InsureStreak(int id)
    {
        Commander(id);
        JsonArray insurance = (JsonArray)Military["kill_streaks"]["insurance"];
        if (insurance.Any(i => J.I(i) == id)) throw GameError.State("The streak of commander " + id + " is insured.");
        PayGold(J.I(Military["kill_streaks"]["insurance_costs"][id.ToString()]));
        insurance.Add(id);
    }

    public JsonObject CommanderInfo(int id)
    {
        JsonObject c = Commander(id);
        Dictionary<int, int> byType = new Dictionary<int, int>();
        int size = 0;
        foreach (JsonNode t in Troops(c))
        {
            int type = J.I(UnitSpec(J.I(t["unit_id"]))["type"]);
            byType[type] = (byType.TryGetValue(type, out int n) ? n : 0) + J.I(t["count"]);
            size += J.I(t["count"]);
        }
        Func<int, double> share = type => size == 0 ? 0 : (byType.TryGetValue(type, out int n) ? n : 0) / (double)size;
        JsonObject info = new JsonObject { ["user_id"] = Id, ["commander_id"] = id,
            ["breakdown"] = new JsonObject { ["infantry"] = share(0), ["ranged"] = share(1), ["cavalry"] = share(2), ["monster"] = share(3), ["hunter"] = share(4), ["army_size"] = size },
            ["state"] = J.I(c["state"]), ["level"] = J.I(CommanderLevel(J.I(c["exp"]))["id"]),
            ["current_kill_streak"] = J.Arr(Military["kill_streaks"]["commander_streaks"][id.ToString()]).Count,
            ["deployment_data"] = c["deployment_data"]?.DeepClone() };
        return info;
    }

    int Strength(JsonObject c)
    {
        return Troops(c).Sum(t => J.I(t["count"]) * J.I(UnitSpec(J.I(t["unit_id"]))["attack"]));
    }

    int Carry(JsonObject c)
    {
        return Troops(c).Sum(t => J.I(t["count"]) * J.I(UnitSpec(J.I(t["unit_id"]))["carrying_capacity"]));
    }

    // The army's filled slots.
    static IEnumerable<JsonNode> Troops(JsonObject c) { return J.Arr(c["army"]["troops"]).Where(t => J.I(t["unit_id"]) > 0); }

    // An army slot holding no troops (unit 0).
    static JsonObject EmptySlot() { return new JsonObject { ["unit_id"] = 0, ["count"] = 0, ["injured_count"] = 0 }; }

    #endregion

    #region Marches

    /// <summary>Sends an idle rostered commander with troops along the path; it arrives after the travel time.</summary>
    public void Deploy(int id, int type, JsonNode path, JsonObject targetData)
    {
        JsonObject c = Commander(id);
        if (J.I(c["state"]) != IDLE || c["deployment_data"] != null) throw GameError.State("Commander " + id + " is away.");
        if (!J.Arr(Military["commander_roster"]).Any(s => J.I(s) == id)) throw GameError.State("Commander " + id + " is not in the roster.");
        if (J.Arr(c["army"]["troops"]).Sum(t => J.I(t["count"])) == 0) throw GameError.State("Commander " + id + " has no troops.");
        JsonArray points = J.Arr(path?["points"]);
        if (points.Count == 0) throw GameError.Unknown("path");
        JsonNode end = points[points.Count - 1];
        double distance = Math.Sqrt(Math.Pow(J.I(end["x"]) - X, 2) + Math.Pow(J.I(end["y"]) - Y, 2));
        int travel = Math.Max(J.I(Config["min_travel_time"]), (int)Math.Ceiling(distance * 2));
        targetData["tid"] = id.ToString();
        c["state"] = TRAVELLING;
        c["deployment_data"] = new JsonObject { ["travel_time"] = travel, ["travel_start"] = J.Ts(W.Now),
            ["travel_path"] = new JsonObject { ["points"] = points.DeepClone() }, ["battle_report"] = W.NewId("battle"),
            ["deployment_type"] = type, ["recalled"] = false, ["target_data"] = targetData };
        if (type == RAID) W.PlayerById(J.S(targetData["target_id"]))?.Notify("incoming_attack", "notification_incoming_attack",
            new JsonObject { ["attacker_id"] = Id, ["battle_id"] = J.S(c["deployment_data"]["battle_report"]) });
        W.MapChanged = W.Now;
    }

    public void Recall(int id)
    {
        JsonObject c = Commander(id);
        JsonObject dd = c["deployment_data"] as JsonObject;
        int state = J.I(c["state"]);
        if (dd == null || (state != TRAVELLING && state != GATHERING && state != HOLDING)) throw GameError.State("Commander " + id + " is not out.");
        if (state == TRAVELLING)
        {
            dd["travel_time"] = Math.Max(1, (int)(W.Now - J.Time(dd["travel_start"])).TotalSeconds);
            dd["recalled"] = true;
        }
        else
        {
            W.LeaveTile(this, id, _carried);
            dd["recalled"] = true;
            Notify("leave_tile", "notification_leave_tile", new JsonObject { ["commander_id"] = id.ToString(), ["x"] = J.S(dd["target_data"]["x"]), ["y"] = J.S(dd["target_data"]["y"]) });
        }
        dd["battle_report"] = ""; // no battle: the client draws the way home only for a report id it has, or for none
        dd["travel_start"] = J.Ts(W.Now);
        c["state"] = RETURNING;
        W.MapChanged = W.Now;
    }

    /// <summary>Lets the clock act on this player: healing ends, marches arrive and fight, returning squads come home.</summary>
    public void Advance()
    {
        // A rented loot slot locks again once its rental has run out (rentable again).
        foreach (JsonNode s in ((JsonObject)Inventory["commander_loot_slots"]).SelectMany(l => J.Arr(l.Value?["slots"])))
            if (s?["rental_expiry"] != null && W.Now >= J.Time(s["rental_expiry"])) s["is_locked"] = true;
        foreach (JsonObject c in Commanders.Cast<JsonObject>().ToList())
        {
            if (J.B(c["is_healing"]) && W.Now >= J.Time(c["heal_finish_time"])) FinishHealing(c);
            JsonObject dd = c["deployment_data"] as JsonObject;
            if (dd == null) continue;
            DateTime end = J.Time(dd["travel_start"]).AddSeconds(J.D(dd["travel_time"]));
            int state = J.I(c["state"]);
            if (state == TRAVELLING && W.Now >= end) Arrive(c, dd, end);
            else if (state == RETURNING && W.Now >= end)
            {
                int id = J.I(c["id"]);
                if (_carried.TryGetValue(id, out Dictionary<string, int> goods))
                    foreach (KeyValuePair<string, int> g in goods) AddRes(g.Key, g.Value);
                _carried.Remove(id);
                // Home with loot from a camp, the commander waits for the player to collect it (the client offers it only then).
                c["state"] = J.Arr(Inventory["commander_loot_slots"][id.ToString()]?["slots"]).Any(s => s?["loot_item"] != null) ? LOOT_IDLE : IDLE;
                c["deployment_data"] = null;
                Notify("army_returned", "notification_army_returned", new JsonObject { ["commander_id"] = id.ToString() });
                W.MapChanged = W.Now;
            }
        }
    }

    void Arrive(JsonObject c, JsonObject dd, DateTime at)
    {
        int id = J.I(c["id"]), type = J.I(dd["deployment_type"]);
        JsonObject target = (JsonObject)dd["target_data"];
        if (type == RESOURCE_TILE && W.OccupyTile(this, id, J.I(target["x"]), J.I(target["y"]), at))
        {
            c["state"] = W.TileKind(J.I(target["x"]), J.I(target["y"])) == 1 ? GATHERING : HOLDING;
            Notify("occupy_tile", "notification_occupy_tile", new JsonObject { ["commander_id"] = id.ToString(), ["x"] = J.S(target["x"]), ["y"] = J.S(target["y"]) });
            return;
        }
        int attack = Strength(c);
        Player defender = type == RAID ? W.PlayerById(J.S(target["target_id"])) : null;
        JsonNode camp = type == PVE ? PveTargets.FirstOrDefault(t => J.S(t["id"]) == J.S(target["target_id"])) : null;
        int defence = defender != null ? defender.DefenceStrength() : camp != null ? 150 * J.I(camp["level"]) : type == RESOURCE_TILE ? int.MaxValue : 0;
        bool won = attack > defence;
        Dictionary<string, int> goods = new Dictionary<string, int>();
        if (won && defender != null)
        {
            defender.Damage(J.S(target["districts"]));
            int room = Carry(c);
            foreach (string r in ResourceNames)
            {
                int take = Math.Min(room, defender.Res(r) / 10);
                defender.Resources[r] = defender.Res(r) - take;
                goods[r] = take;
                room -= take;
            }
        }
        else if (won && camp != null)
        {
            goods["silver"] = 100 * J.I(camp["level"]);
            goods[J.S(camp["resource_type"]).ToLowerInvariant()] = 200 * J.I(camp["level"]);
            DropLoot(id);
            PveTargets.Remove(camp);
            NewPveTargets();
        }
        _carried[id] = goods;
        double loss = won ? 0.1 : 0.3;
        JsonArray units = new JsonArray();
        foreach (JsonNode t in Troops(c))
        {
            int lost = (int)(J.I(t["count"]) * loss);
            t["count"] = J.I(t["count"]) - lost;
            t["injured_count"] = J.D(t["injured_count"]) + lost;
            units.Add(new JsonObject { ["unit_id"] = J.I(t["unit_id"]), ["injured"] = lost, ["survived"] = J.I(t["count"]) });
        }
        c["exp"] = J.I(c["exp"]) + (won ? 50 : 20);
        if (won && type == RAID) ((JsonArray)Military["kill_streaks"]["commander_streaks"][id.ToString()]).Add(defender?.Name ?? "");
        Kingdom["longest_kill_streak"] = Math.Max(J.I(Kingdom["longest_kill_streak"]), J.Arr(Military["kill_streaks"]["commander_streaks"][id.ToString()]).Count);
        RefreshCommander(c);
        JsonObject result = BattleResult(J.S(dd["battle_report"]), at, type, defender, target, won, id, units, goods);
        BattleResults.Insert(0, result);
        Notify("battle_complete", "notification_battle_complete", new JsonObject { ["battle_id"] = J.S(dd["battle_report"]) });
        if (defender != null)
        {
            JsonObject defended = (JsonObject)result.DeepClone();
            defended["is_attacker"] = false;
            defender.BattleResults.Insert(0, defended);
            defender.Notify("battle_complete", "notification_battle_complete", new JsonObject { ["attacker"] = Name, ["battle_id"] = J.S(dd["battle_report"]) });
            if (won && SignsIn && defender.SignsIn && (string.IsNullOrEmpty(J.S(target["districts"])) || J.S(target["districts"]).Split(',').Contains("KEEP")))
                defender.GriefShield(J.S(dd["battle_report"]), at);
        }
        c["state"] = RETURNING;
        dd["travel_start"] = J.Ts(at);
        W.MapChanged = W.Now;
    }

    /// <summary>Kingdoms of accounts that sign in; the NPC kingdoms (nobody's) neither get nor cause a grief shield.</summary>
    bool SignsIn { get { return W.Accounts.TryGetValue(Id, out InstanceAccount a) && a.MasterId != null; } }

    /// <summary>A player whose keep another player took is shielded for the shield level's active duration and told so (grief_shield names the battle).</summary>
    void GriefShield(string battle, DateTime at)
    {
        Kingdom["shield_expiry"] = J.Ts(at.AddSeconds(J.I(Config["shield_config"]["levels"][0]["active_duration"])));
        Notify("grief_shield", "notification_grief_shield", new JsonObject { ["battle_id"] = battle });
    }

    /// <summary>A lost battle leaves the targeted districts' last upgrade damaged and their built walls down.</summary>
    void Damage(string districts)
    {
        foreach (string id in (string.IsNullOrEmpty(districts) ? "KEEP" : districts).Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            JsonObject d = Districts[id] as JsonObject;
            if (d == null) continue;
            string last = J.S(J.Arr(d["completed_upgrades"]).LastOrDefault());
            JsonArray damaged = (JsonArray)d["damaged_upgrades"];
            if (last != null && !damaged.Any(u => J.S(u) == last)) damaged.Add(last);
            if (Military["walls"][id] is JsonObject wall && J.I(wall["level"]) > 0) wall["online"] = false;
        }
    }

    /// <summary>Sends the first idle rostered commander with troops to attack the target (the operator's /admin/attack).</summary>
    public void Attack(Player target, string districts)
    {
        JsonNode c = Commanders.FirstOrDefault(x => J.I(x["state"]) == IDLE && J.Arr(Military["commander_roster"]).Any(s => J.I(s) == J.I(x["id"])))
            ?? throw GameError.State(Name + " has no commander at home.");
        Deploy(J.I(c["id"]), RAID, new JsonObject { ["points"] = new JsonArray(J.Point(X, Y), J.Point(target.X, target.Y)) },
            new JsonObject { ["target_id"] = target.Id, ["districts"] = districts ?? "KEEP" });
    }

    int DefenceStrength()
    {
        int walls = ((JsonObject)Military["walls"]).Sum(w => J.B(w.Value["online"]) ? J.I(w.Value["troop_count"]) : 0) * J.I(Config["walls_attack"]);
        return walls + Commanders.Where(c => J.I(c["state"]) == DEFENDING).Sum(c => Strength((JsonObject)c));
    }

    JsonObject BattleResult(string id, DateTime at, int type, Player defender, JsonObject target, bool won, int commander, JsonArray units, Dictionary<string, int> goods)
    {
        Func<string, int, bool, JsonObject> side = (user, level, win) => new JsonObject { ["user_id"] = user, ["viewed"] = false,
            ["win_status"] = win ? 1 : 2, ["player_level"] = level, ["streak_lost"] = false, ["streak_increased"] = win && type == RAID,
            ["battle_rating_delta"] = win ? 10 : -10, ["commander_results"] = new JsonObject() };
        JsonObject attacker = side(Id, Level, won);
        attacker["commander_results"][commander.ToString()] = new JsonObject { ["exp_gained"] = won ? 50 : 20,
            ["commander_level"] = J.I(CommanderLevel(J.I(Commander(commander)["exp"]))["id"]), ["unit_results"] = units };
        JsonObject defending = side(defender?.Id ?? J.S(target["target_id"]), defender?.Level ?? J.I(target["level"] ?? 1), !won);
        JsonObject spoils = new JsonObject();
        foreach (string r in new[] { "silver", "food", "stone", "wood", "ore" })
        {
            spoils[r + "_taken"] = goods.TryGetValue(r, out int n) ? n : 0;
            spoils[r + "_bonus"] = 0;
        }
        spoils["workers_taken"] = 0;
        JsonArray targets = new JsonArray();
        foreach (string t in (J.S(target["districts"]) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)) targets.Add(t);
        return new JsonObject { ["_id"] = id, ["battle_time"] = J.Ts(at), ["battle_type"] = type, ["defender_result"] = defending,
            ["attacker_result"] = attacker, ["spoils"] = spoils, ["cross_realm"] = false, ["is_attacker"] = true, ["battle_log"] = new JsonArray(),
            ["targets"] = targets, ["wall_levels"] = new JsonArray(), ["winner"] = won ? Id : defending["user_id"]?.DeepClone() };
    }

    readonly HashSet<string> _reportedDefences = new HashSet<string>();

    /// <summary>
    /// The login's report: the attacks on this kingdom since its last login (attackers, attacked districts) and, when one of
    /// them took the keep (won with the keep among its targets), the latest such attacker and the shield it left (keep_defeat).
    /// </summary>
    public JsonObject LoginReport()
    {
        JsonObject fought = new JsonObject(), districts = new JsonObject();
        List<JsonObject> battles = BattleResults.Where(r => !J.B(r["is_attacker"]) && _reportedDefences.Add(J.S(r["_id"]))).ToList();
        foreach (JsonObject r in battles)
        {
            fought[J.S(r["_id"])] = new JsonObject { ["attacker_info"] = W.PlayerById(J.S(r["attacker_result"]["user_id"]))?.KingdomInfo() };
            foreach (JsonNode d in J.Arr(r["targets"]))
                districts[J.S(d)] = new JsonObject { ["commander_id"] = 0, ["xp_gained"] = 0, ["was_attacked"] = true };
        }
        if (fought.Count == 0) return new JsonObject();
        JsonObject report = new JsonObject { ["battles_fought"] = fought, ["district_defense_breakdown"] = districts };
        JsonObject taken = battles.FirstOrDefault(r => J.S(r["winner"]) == J.S(r["attacker_result"]["user_id"]) && J.Arr(r["targets"]).Any(t => J.S(t) == "KEEP"));
        Player attacker = W.PlayerById(J.S(taken?["attacker_result"]["user_id"]));
        if (attacker != null)
            report["keep_defeat"] = new JsonObject { ["attacker_id"] = attacker.Id, ["attacker_info"] = attacker.KingdomInfo(),
                ["alliance_name"] = W.Alliances.TryGetValue(J.S(attacker.Kingdom["alliance"]) ?? "", out JsonObject a) ? J.S(a["name"]) : null,
                ["battle_id"] = J.S(taken["_id"]), ["shield_expiry"] = J.S(Kingdom["shield_expiry"]),
                ["shield_duration"] = (int)Math.Max(0, (J.Time(Kingdom["shield_expiry"]) - J.Time(taken["battle_time"])).TotalSeconds) };
        return report;
    }

    /// <summary>The battles this player takes part in that are still marching: its own attacks and those on it.</summary>
    public JsonArray PendingBattles()
    {
        JsonArray battles = new JsonArray();
        foreach (Player attacker in W.Players.Values)
            foreach (JsonObject c in attacker.Commanders.Cast<JsonObject>())
            {
                JsonObject dd = c["deployment_data"] as JsonObject;
                if (dd == null || J.I(c["state"]) != TRAVELLING) continue;
                string defender = J.S(dd["target_data"]["target_id"]);
                if (attacker != this && defender != Id) continue;
                battles.Add(new JsonObject { ["_id"] = J.S(dd["battle_report"]), ["attacker_id"] = attacker.Id, ["defender_id"] = defender,
                    ["battle_type"] = J.I(dd["deployment_type"]), ["created"] = J.S(dd["travel_start"]), ["attacker_travel_duration"] = J.I(dd["travel_time"]),
                    ["defender_warning_delta"] = J.I(Kingdom["watchtower_level"]) * 10, ["attacking_commanders"] = new JsonArray(J.I(c["id"])),
                    ["attacker_path"] = dd["travel_path"].DeepClone(), ["is_attacker"] = attacker == this,
                    ["incoming_attack_info"] = new JsonObject { ["attacker_name"] = attacker.Name, ["attacker_level"] = attacker.Level,
                        ["total_ap"] = attacker.Strength(c), ["current_ap"] = attacker.Strength(c),
                        ["targets"] = new JsonArray((J.S(dd["target_data"]["districts"]) ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(t => (JsonNode)t).ToArray()),
                        ["cmd_lvl"] = J.I(attacker.CommanderLevel(J.I(c["exp"]))["id"]), ["cmd_id"] = J.I(c["id"]), ["state"] = TRAVELLING } });
            }
        return battles;
    }

    #endregion

    #region Scouting

    public JsonObject Scout(Player target)
    {
        PaySilver(target.Level * J.I(W.StaticModel["scout_config"]["base_scout_cost"]));
        JsonObject districts = new JsonObject();
        JsonArray defenders = (JsonArray)target.Military["defences"]["commander_roster"];
        string[] names = { "KEEP", "TIMBER_PRODUCTION", "STONE_PRODUCTION", "ORE_PRODUCTION", "FOOD_PRODUCTION" };
        for (int i = 0; i < names.Length; i++)
        {
            int cid = i < defenders.Count ? J.I(defenders[i]) : 0;
            JsonObject commander = null;
            if (cid > 0)
            {
                JsonObject info = target.CommanderInfo(cid);
                commander = new JsonObject { ["commander_id"] = cid, ["level"] = J.I(info["level"]), ["army_size"] = J.I(info["breakdown"]["army_size"]),
                    ["army_breakdown"] = info["breakdown"].DeepClone(), ["is_healing"] = J.B(target.Commander(cid)["is_healing"]),
                    ["current_kill_streak"] = J.I(info["current_kill_streak"]) };
            }
            int share = names.Length;
            districts[names[i]] = new JsonObject { ["resources"] = new JsonObject { ["food"] = target.Res("food") / share, ["stone"] = target.Res("stone") / share,
                ["timber"] = target.Res("wood") / share, ["ore"] = target.Res("ore") / share, ["silver"] = target.Res("silver") / share },
                ["commander"] = commander, ["wall_level"] = J.I(target.Military["walls"][names[i]]?["level"]) };
        }
        JsonObject report = new JsonObject { ["target_id"] = target.Id, ["districts"] = districts, ["scout_time"] = J.Ts(W.Now),
            ["spotted"] = false, ["target_level"] = target.Level };
        ScoutReports.Insert(0, report);
        Notify("new_scout_report", "notification_new_scout_report", new JsonObject { ["name"] = target.Name, ["x"] = target.X.ToString(), ["y"] = target.Y.ToString() });
        return report;
    }

    #endregion

    #region Items

    JsonObject ItemInventory(char type)
    {
        return J.Arr(Inventory["item_inventories"]).Cast<JsonObject>().First(i => J.Arr(i["allowed_item_types"]).Any(t => J.S(t) == type.ToString()));
    }

    int InventorySize(JsonObject inventory)
    {
        JsonObject crafting = (JsonObject)W.StaticModel["crafting_config"];
        int size = J.I(crafting["base_inventory_size"]);
        for (int i = 0; i < J.I(inventory["num_extensions"]); i++) size += J.I(crafting["inventory_extensions"][i]["additional_slots"]);
        return size;
    }

    /// <summary>Adds (or with a negative count takes) items of one kind and level; a new stack needs a free slot.</summary>
    public void AddItem(char type, int id, int level, int count)
    {
        JsonObject inventory = ItemInventory(type == 'C' ? 'M' : type);
        JsonArray items = (JsonArray)inventory["items"];
        JsonNode stack = items.FirstOrDefault(i => J.I(i["ref_id"]) == id && J.I(i["level"]) == level && J.S(i["type"]) == type.ToString());
        if (count < 0)
        {
            if (stack == null || J.I(stack["count"]) < -count) throw GameError.Resources("item " + type + id + " level " + level);
            stack["count"] = J.I(stack["count"]) + count;
            if (J.I(stack["count"]) == 0) items.Remove(stack);
            return;
        }
        if (stack != null) stack["count"] = J.I(stack["count"]) + count;
        else if (items.Count >= InventorySize(inventory)) throw GameError.State("The inventory is full.");
        else items.Add(new JsonObject { ["ref_id"] = id, ["type"] = type.ToString(), ["level"] = level, ["count"] = count });
    }

    // A won camp fills each empty loot slot, the locked ones too (the client's loot collection reads every slot's loot and offers
    // a locked one's for rent).
    void DropLoot(int commander)
    {
        JsonArray slots = J.Arr(Inventory["commander_loot_slots"][commander.ToString()]?["slots"]);
        for (int i = 0; i < slots.Count; i++)
            if (slots[i] != null && slots[i]["loot_item"] == null) slots[i]["loot_item"] = new JsonObject { ["item_id"] = 1 + (commander + i) % 4, ["item_type"] = "M", ["item_level"] = 1 };
    }

    public void CollectLoot(int commander, JsonArray slotIndices)
    {
        JsonArray slots = J.Arr(Inventory["commander_loot_slots"][commander.ToString()]?["slots"]);
        foreach (JsonNode index in J.Arr(slotIndices))
        {
            int i = J.I(index);
            if (i < 0 || i >= slots.Count || slots[i]?["loot_item"] == null) throw GameError.Unknown("loot in slot " + i);
            JsonNode loot = slots[i]["loot_item"];
            AddItem(J.S(loot["item_type"])[0], J.I(loot["item_id"]), J.I(loot["item_level"]), 1);
            slots[i]["loot_item"] = null;
        }
        // What the player did not collect is left behind; the commander is free again.
        foreach (JsonNode slot in slots) if (slot != null) slot["loot_item"] = null;
        if (J.I(Commander(commander)["state"]) == LOOT_IDLE) Commander(commander)["state"] = IDLE;
    }

    public void RentLootSlot(int commander, int index)
    {
        JsonArray slots = J.Arr(Inventory["commander_loot_slots"][commander.ToString()]?["slots"]);
        JsonArray configs = J.Arr(W.StaticModel["crafting_config"]["commander_loot_slots"]);
        JsonNode config = J.At(configs, index);
        if (index < 0 || index >= slots.Count || config == null) throw GameError.Unknown("loot slot " + index);
        if (!J.B(slots[index]["is_locked"])) throw GameError.State("Loot slot " + index + " is open.");
        // The price the client shows: the slot's rental_cost before a battle (the army panel's rent view); with loot waiting in it
        // (the loot collection), its active_rental_cost less that of the slots up to it still rented (GetLootSlotActiveRentalCost).
        Func<int, bool> rented = i => J.B(configs[i]["locked"]) && slots[i]?["rental_expiry"] != null && J.Time(slots[i]["rental_expiry"]) > W.Now;
        PayGold(slots[index]["loot_item"] == null ? J.I(config["rental_cost"])
            : J.I(config["active_rental_cost"]) - Enumerable.Range(0, index + 1).Where(rented).Sum(i => J.I(configs[i]["active_rental_cost"])));
        slots[index]["is_locked"] = false;
        slots[index]["rental_expiry"] = J.Ts(W.Now.AddHours(J.D(config["rental_duration"])));
    }

    public void Equip(int commander, int slot, int item, int level)
    {
        Commander(commander);
        JsonArray slots = J.Arr(Inventory["commander_inventories"][commander.ToString()]?["slots"]);
        if (slot < 0 || slot >= slots.Count) throw GameError.Unknown("equipment slot " + slot);
        JsonNode old = slots[slot];
        if (item >= 0) AddItem('I', item, level, -1);
        if (old != null && J.I(old["item_id"]) >= 0) AddItem('I', J.I(old["item_id"]), J.I(old["level"]), 1);
        slots[slot] = new JsonObject { ["item_id"] = item, ["level"] = item >= 0 ? level : 0 };
    }

    public void OpenChest(string uuid)
    {
        JsonObject chests = (JsonObject)Inventory["chests"];
        JsonNode chest = chests[uuid ?? ""];
        if (chest == null) throw GameError.Unknown("chest " + uuid);
        foreach (JsonNode item in J.Arr(chest["items"]))
        {
            char type = J.S(item["type"])[0];
            int count = J.I(item["count"] ?? item["quantity"]);
            if (type == 'G') AddRes("premium_currency", count);
            else if (type == 'T') { JsonNode pool = Military["troop_pool"][J.I(item["ref_id"] ?? item["id"]).ToString()]; if (pool != null) pool["count"] = J.I(pool["count"]) + count; }
            else AddItem(type, J.I(item["ref_id"] ?? item["id"]), Math.Max(1, J.I(item["level"])), count);
        }
        chests.Remove(uuid);
    }

    public void SellItems(JsonArray items)
    {
        foreach (JsonNode item in J.Arr(items))
        {
            char type = J.S(item["item_type"])[0];
            int id = J.I(item["item_id"]), level = J.I(item["item_level"]), amount = J.I(item["amount"]);
            AddItem(type, id, level, -amount);
            AddRes("silver", amount * SellValue(type, id, level));
        }
    }

    int SellValue(char type, int id, int level)
    {
        string specs = type == 'I' ? "item_specs" : type == 'C' ? "crafting_stone_specs" : "material_specs";
        JsonNode spec = W.CraftingModel[specs][id.ToString()];
        return J.I(J.At(spec?["levels"], level - 1)?["sell_value"]);
    }

    /// <summary>Refining turns materials_per_refine pieces of a level into one of the next level, for its refine cost in silver.</summary>
    public void Refine(char type, int id, int level)
    {
        string specs = type == 'C' ? "crafting_stone_specs" : "material_specs";
        JsonNode spec = W.CraftingModel[specs][id.ToString()];
        if (spec == null) throw GameError.Unknown("material " + id);
        if (level >= J.I(spec["max_level"])) throw GameError.State("The material is at its highest level.");
        if (level < 1) throw GameError.Unknown("material level " + level);
        PaySilver(J.I(J.At(spec["levels"], level - 1)?["refine_cost"]));
        AddItem(type, id, level, -J.I(W.StaticModel["crafting_config"]["materials_per_refine"]));
        AddItem(type, id, level + 1, 1);
    }

    public JsonObject Craft(int item, int level, int stoneLevel)
    {
        JsonNode spec = W.CraftingModel["item_specs"][item.ToString()];
        if (spec == null) throw GameError.Unknown("item " + item);
        if (!J.Arr(Blacksmith["researched_items"]).Any(i => J.I(i) == item)) throw GameError.State("Item " + item + " is not researched.");
        JsonNode levelSpec = J.At(spec["levels"], level - 1);
        if (levelSpec == null) throw GameError.Unknown("item level " + level);
        string resource = J.S(spec["resource_type"]).ToLowerInvariant();
        int cost = J.I(levelSpec["resource_cost"]);
        if (Res(resource) < cost) throw GameError.Resources(resource);
        foreach (JsonNode m in J.Arr(spec["material_ids"])) AddItem('M', J.I(m), level, -1);
        if (stoneLevel > 0) AddItem('C', 1, stoneLevel, -1);
        Resources[resource == "timber" ? "wood" : resource] = Res(resource) - cost;
        // The chance is the level's success_chance plus the stone's chance_increase (as the client shows it). Each craft adds its
        // chance to the player's luck, and a craft succeeds when that reaches one: of five crafts at 80 %, four succeed.
        _craftLuck += J.D(levelSpec["success_chance"]) + J.D(J.At(W.CraftingModel["crafting_stone_specs"]["1"]["levels"], stoneLevel - 1)?["chance_increase"]);
        bool made = _craftLuck >= 1;
        int lost = 0;
        if (made) { _craftLuck -= 1; AddItem('I', item, level, 1); }
        else
        {
            // A failed craft loses the first of the recipe's materials; the others come back.
            lost = J.I(J.Arr(spec["material_ids"]).FirstOrDefault());
            foreach (JsonNode m in J.Arr(spec["material_ids"]).Skip(1)) AddItem('M', J.I(m), level, 1);
        }
        int xp = made ? J.I(levelSpec["craft_xp"]) : 0; // (the client shows the experience of a made item only)
        Blacksmith["xp"] = J.L(Blacksmith["xp"]) + xp;
        JsonArray levels = J.Arr(W.StaticModel["crafting_config"]["blacksmith"]["levels"]);
        int oldLevel = J.I(Blacksmith["level"]);
        while (J.I(Blacksmith["level"]) < levels.Count && J.L(Blacksmith["xp"]) >= J.L(levels[J.I(Blacksmith["level"])]["required_xp"]))
        {
            Blacksmith["level"] = J.I(Blacksmith["level"]) + 1;
            Blacksmith["available_sets"] = levels[J.I(Blacksmith["level"]) - 1]["item_sets"].DeepClone();
        }
        if (J.I(Blacksmith["level"]) > oldLevel)
            Notify("blacksmith_level_up", "notification_blacksmith_level_up", new JsonObject { ["old_level"] = oldLevel.ToString(), ["new_level"] = J.I(Blacksmith["level"]).ToString() });
        return new JsonObject { ["xp_gained"] = xp, ["resource_id"] = resource, ["cost"] = cost, ["craft_successful"] = made, ["material_lost"] = lost };
    }

    public void ExtendInventory(char type)
    {
        JsonObject inventory = ItemInventory(type);
        JsonNode extension = J.At(W.StaticModel["crafting_config"]["inventory_extensions"], J.I(inventory["num_extensions"]));
        if (extension == null) throw GameError.State("The inventory can't grow further.");
        PayGold(J.I(extension["cost"]));
        inventory["num_extensions"] = J.I(inventory["num_extensions"]) + 1;
    }

    #endregion
}
