// Stand-in for the game's accounts/platform server (not the real server): the v1/... paths of 004 Controller/*Command.cs
// under /platform/ (sessions, accounts and their sign-in methods, instance accounts, terms, name change, chests, store,
// receipts, leaderboards, tournaments, live-ops messages, push topics, product status and settings, events, hardware).
// A refused request answers {"http_code","code","msg"} (the codes of 004 Model/ServerErrorEnums.cs), with status 200
// when the client asks so (X-Suppress-Codes: 1, all its POSTs) and with that http status otherwise.
using System.Text.Json.Nodes;

namespace StandIn.Servers;

public static class PlatformServer
{
    sealed class Refusal : Exception
    {
        public readonly int Http, Code;
        public Refusal(int http, int code, string msg) : base(msg) { Http = http; Code = code; }
    }

    public static void Map(WebApplication app, World w)
    {
        app.Map("/platform/{**rest}", async (HttpContext ctx, string rest) =>
        {
            string body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            string method = ctx.Request.Method;
            JsonObject answer;
            int status = 200;
            try
            {
                lock (w.Lock) answer = Handle(w, method, (rest ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries), J.Form(ctx.Request.QueryString.Value), body);
                answer["code"] ??= 200;
            }
            catch (Refusal r)
            {
                answer = new JsonObject { ["http_code"] = r.Http, ["code"] = r.Code, ["msg"] = r.Message };
                if (ctx.Request.Headers["X-Suppress-Codes"] != "1") status = r.Http;
            }
            catch (Exception e) when (e is InvalidCastException || e is NullReferenceException || e is FormatException || e is InvalidOperationException || e is ArgumentException || e is System.Text.Json.JsonException)
            {
                StandInServers.Log("platform", method + " /platform/" + rest + " failed: " + e);
                answer = new JsonObject { ["http_code"] = 500, ["code"] = 500, ["msg"] = "The request could not be read: " + e.Message };
                if (ctx.Request.Headers["X-Suppress-Codes"] != "1") status = 500;
            }
            StandInServers.Log("platform", method + " /platform/" + rest + (answer["msg"] != null ? " -> " + J.I(answer["code"]) + " " + J.S(answer["msg"]) : ""));
            await Results.Text(J.Text(answer), "application/json", null, status).ExecuteAsync(ctx);
        });
    }

    static JsonObject Handle(World w, string method, string[] p, Dictionary<string, string> query, string body)
    {
        if (p.Length == 0 || p[0] != "v1") throw new Refusal(404, 500, "Unknown path.");
        bool post = method == "POST";
        Dictionary<string, string> form = body.TrimStart().StartsWith("{") ? JsonForm(body) : J.Form(body);
        foreach (KeyValuePair<string, string> q in query) form.TryAdd(q.Key, q.Value);
        string Seg(int i) => i < p.Length ? p[i] : null;
        switch (Seg(1))
        {
            case "sessions":
                if (p.Length == 2 && post) return Login(w, form);
                MasterAccount master = w.MasterSessions.TryGetValue(Seg(2) ?? "", out MasterAccount m) ? m : throw new Refusal(401, 16, "Unknown session.");
                if (p.Length == 3) return new JsonObject { ["account"] = new JsonObject { ["master_id"] = master.Id } };
                if (p.Length == 4 && post)
                {
                    InstanceAccount account = master.Instances.FirstOrDefault(a => a.Id == form.GetValueOrDefault("account_id")) ?? throw new Refusal(404, 15, "Unknown account.");
                    string session = w.NewSecret();
                    w.InstanceSessions[session] = account;
                    w.PlayerOf(account).LoginReportSent = false; // (a new login gets its login report)
                    JsonObject answer = new JsonObject { ["instance_session_id"] = session };
                    if (!account.TosAccepted) answer["tos_url"] = new JsonArray(w.BaseUrl + "/files/tos.html");
                    return answer;
                }
                // The session tracker's keep-alive of a game session under this master session.
                if (p.Length == 5 && post && Seg(3) == "instances")
                {
                    if (!w.InstanceSessions.ContainsKey(Seg(4))) throw new Refusal(404, 16, "Unknown game session.");
                    w.TrackedSessions[Seg(4)] = w.Now;
                }
                return new JsonObject();
            case "accounts":
                if (p.Length == 2 && post) return CreateAccount(w, form);
                return Accounts(w, post, p, form);
            case "chests":
                return new JsonObject { ["chests"] = Chests(w, (Seg(3) ?? "").Split(',').Select(s => int.TryParse(s, out int id) ? id : -1)) };
            case "events":
            case "trackers":
                return new JsonObject();
            case "products":
                if (p.Length == 3)
                    return new JsonObject { ["product"] = new JsonObject { ["code"] = "kotr", ["default_instance_id"] = 1, ["name"] = "kotr",
                        ["product_id"] = 1, ["status"] = w.Maintenance ? 0 : 1, ["message"] = w.MaintenanceMessage } };
                if (Seg(3) == "settings" && Seg(4) == "VERSION") return (JsonObject)w.Versions.DeepClone();
                if (Seg(3) == "settings" && File.Exists(Path.Combine(w.DataDir, "settings_" + Seg(4) + ".json"))) return (JsonObject)w.Load("settings_" + Seg(4) + ".json");
                throw new Refusal(404, 500, "Unknown settings.");
            case "stores":
                return new JsonObject { ["items"] = w.Load("store_items.json")["items"].DeepClone() };
            case "privetor":
                throw new Refusal(402, 31, "Receipt refused: the store stand-in records no payment for transaction " + form.GetValueOrDefault("transaction_id") + ".");
            case "leaderboards":
                return Leaderboards(w, Seg(3), Seg(4), form);
            case "tournaments":
                return Tournaments(w, p.Skip(3).ToArray(), form);
            case "messages":
            case "liveops":
                InstanceAccount reader = AccountOfSession(w, Seg(1) == "messages" ? Seg(2) : form.GetValueOrDefault("account_id"), form.GetValueOrDefault("session_id"));
                JsonArray messages = (JsonArray)w.Load("messages.json")["messages"];
                if (Seg(1) == "messages" && p.Length == 3) return new JsonObject { ["messages"] = messages.DeepClone() };
                JsonNode message = messages.FirstOrDefault(x => J.S(x["id"]) == Seg(3)) ?? throw new Refusal(404, 500, "Unknown message.");
                return Seg(1) == "messages" ? new JsonObject { ["message"] = message.DeepClone() } : (JsonObject)message.DeepClone();
            case "notifications":
                InstanceAccount subscriber = AccountOfSession(w, Seg(2), form.GetValueOrDefault("session_id"));
                if (post) subscriber.Topics = form.GetValueOrDefault("topics", "").Split(',', StringSplitOptions.RemoveEmptyEntries).ToList();
                return post ? new JsonObject() : new JsonObject { ["topics"] = new JsonArray(subscriber.Topics.Select(t => (JsonNode)t).ToArray()) };
        }
        throw new Refusal(404, 500, "Unknown path.");
    }

    static Dictionary<string, string> JsonForm(string body)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        if (JsonNode.Parse(body) is JsonObject o)
            foreach (KeyValuePair<string, JsonNode> kv in o) form[kv.Key] = J.S(kv.Value);
        return form;
    }

    static MasterAccount MasterOfSession(World w, string masterId, string session)
    {
        if (session == null || !w.MasterSessions.TryGetValue(session, out MasterAccount m)) throw new Refusal(401, 16, "Unknown session.");
        if (masterId != null && m.Id != masterId) throw new Refusal(403, 15, "The session belongs to another account.");
        return m;
    }

    /// <summary>An instance account asked for with its master session (or its own instance session).</summary>
    static InstanceAccount AccountOfSession(World w, string accountId, string session)
    {
        InstanceAccount account = accountId != null && w.Accounts.TryGetValue(accountId, out InstanceAccount a) ? a : throw new Refusal(404, 15, "Unknown account.");
        if (session != null && w.InstanceSessions.TryGetValue(session, out InstanceAccount s) && s == account) return account;
        MasterOfSession(w, account.MasterId, session);
        return account;
    }

    static JsonObject Login(World w, Dictionary<string, string> form)
    {
        string user = form.GetValueOrDefault("username", ""), method = form.GetValueOrDefault("method", "");
        AuthMethod found = null;
        MasterAccount master = null;
        foreach (MasterAccount m in w.Masters)
            foreach (AuthMethod a in m.Methods)
                if (a.Username == user && user != "" && (a.Source == method || method == "unknown" || method == "")) { found = a; master = m; }
        if (found == null) throw new Refusal(404, 12, "User not found.");
        if (found.Password != form.GetValueOrDefault("password")) throw new Refusal(401, 11, "Invalid password.");
        string session = w.NewSecret();
        w.MasterSessions[session] = master;
        JsonObject answer = new JsonObject { ["session_id"] = session, ["master_id"] = master.Id };
        // A sign-in that names its device ("android", "apple"...) asks for that device's own credentials: a new sign-in method.
        string device = form.GetValueOrDefault("auth_device", "");
        if (device != "")
        {
            AuthMethod adhoc = new AuthMethod { Source = device, Username = "device-" + w.NewSecret(), Password = w.NewSecret() };
            master.Methods.Add(adhoc);
            answer["extra"] = new JsonObject { ["device_username"] = adhoc.Username, ["device_password"] = adhoc.Password };
        }
        return answer;
    }

    static JsonObject CreateAccount(World w, Dictionary<string, string> form)
    {
        string extra = form.GetValueOrDefault("extra_username", ""), source = form.GetValueOrDefault("source", "unknown");
        if (extra != "" && w.Masters.Any(m => m.Methods.Any(a => a.Username == extra && a.Source == source))) throw new Refusal(409, 10, "Duplicate account.");
        string name = form.GetValueOrDefault("name", "");
        if (name == "") for (int n = w.Accounts.Count + 1; name == "" || w.Accounts.Values.Any(a => a.Name == name); n++) name = "Kingdom " + n;
        else if (w.Accounts.Values.Any(a => a.Name == name)) throw new Refusal(409, 13, "Duplicate name.");
        MasterAccount master = new MasterAccount { Id = w.NewId("master") };
        InstanceAccount account = new InstanceAccount { Id = w.NewId("account"), MasterId = master.Id, Name = name,
            InstanceId = int.TryParse(form.GetValueOrDefault("instance_id"), out int i) && i > 0 ? i : 1 };
        master.Instances.Add(account);
        w.Masters.Add(master);
        w.Accounts[account.Id] = account;
        JsonObject answer = new JsonObject { ["master_id"] = master.Id,
            ["instance_account"] = new JsonObject { ["account_id"] = account.Id, ["instance_id"] = account.InstanceId, ["name"] = account.Name } };
        if (extra != "") master.Methods.Add(new AuthMethod { Source = source, Username = extra, Password = form.GetValueOrDefault("password", "") });
        else
        {
            string device = form.GetValueOrDefault("auth_device", "");
            AuthMethod adhoc = new AuthMethod { Source = device == "" ? "android" : device, Username = "device-" + w.NewSecret(), Password = w.NewSecret() };
            master.Methods.Add(adhoc);
            answer["extra"] = new JsonObject { ["device_username"] = adhoc.Username, ["device_password"] = adhoc.Password };
        }
        return answer;
    }

    static JsonObject Accounts(World w, bool post, string[] p, Dictionary<string, string> form)
    {
        string id = p[2];
        switch (p.Length > 3 ? p[3] : null)
        {
            case "auth":
            {
                MasterAccount master = w.Masters.FirstOrDefault(m => m.Id == id) ?? throw new Refusal(404, 15, "Unknown account.");
                if (form.ContainsKey("session_id") || !post) MasterOfSession(w, id, form.GetValueOrDefault("session_id"));
                if (!post) return new JsonObject { ["sharding"] = new JsonArray(master.Methods.Select(a => (JsonNode)new JsonObject { ["username"] = a.Username, ["source"] = a.Source }).ToArray()) };
                if (p.Length == 7 && p[6] == "delete")
                {
                    AuthMethod gone = master.Methods.FirstOrDefault(a => a.Source == p[4] && a.Username == p[5]) ?? throw new Refusal(404, 12, "User not found.");
                    master.Methods.Remove(gone);
                    return new JsonObject();
                }
                string user = form.GetValueOrDefault("username", ""), source = form.GetValueOrDefault("source", "login");
                if (user == "" || form.GetValueOrDefault("password", "") == "") throw new Refusal(400, 14, "User name and password are needed.");
                if (w.Masters.Any(m => m.Methods.Any(a => a.Username == user && a.Source == source))) throw new Refusal(409, 10, "Duplicate account.");
                master.Methods.Add(new AuthMethod { Source = source, Username = user, Password = form["password"] });
                return new JsonObject();
            }
            case "instance_accounts":
            {
                MasterAccount master = MasterOfSession(w, id, form.GetValueOrDefault("session_id"));
                if (p.Length == 4)
                    return new JsonObject { ["accounts"] = new JsonArray(master.Instances.Select(a => (JsonNode)new JsonObject { ["name"] = a.Name,
                        ["instance_id"] = a.InstanceId, ["account_id"] = a.Id }).ToArray()) };
                InstanceAccount account = master.Instances.FirstOrDefault(a => a.Id == p[4]) ?? throw new Refusal(404, 15, "Unknown account.");
                if (p.Length == 6 && p[5] == "tos") { account.TosAccepted = true; return new JsonObject(); }
                string name = form.GetValueOrDefault("name", "").Trim();
                Player player = w.PlayerOf(account);
                if (name == "") throw new Refusal(400, 14, "A name is needed.");
                if (J.I(player.Kingdom["name_change_cnt"]) > 0) throw new Refusal(400, 108, "The name was changed already.");
                if (w.Accounts.Values.Any(a => a != account && a.Name == name)) throw new Refusal(409, 13, "Duplicate name.");
                account.Name = name;
                player.Kingdom["name"] = name;
                player.Kingdom["name_change_cnt"] = J.I(player.Kingdom["name_change_cnt"]) + 1;
                return new JsonObject { ["instance_account"] = new JsonObject { ["account_id"] = account.Id, ["instance_id"] = account.InstanceId, ["name"] = name } };
            }
            case "chests":
            {
                InstanceAccount account = AccountOfSession(w, id, form.GetValueOrDefault("master_session_id"));
                if (p.Length > 4 && p[4] == "store") return new JsonObject { ["chests"] = Chests(w, null) };
                JsonNode chest = Chests(w, new[] { int.TryParse(form.GetValueOrDefault("chest_id"), out int c) ? c : -1 }).FirstOrDefault()
                    ?? throw new Refusal(404, 500, "Unknown chest.");
                Player player = w.PlayerOf(account);
                try { player.PayGold(J.I(chest["price"])); } catch (GameError e) { throw new Refusal(402, 500, e.Message); }
                JsonArray items = (JsonArray)chest["content"]["static"]?.DeepClone() ?? new JsonArray();
                foreach (JsonNode choice in J.Arr(chest["content"]["dynamic"])) items.Add(choice[0].DeepClone());
                string uuid = w.NewSecret();
                player.Inventory["chests"][uuid] = new JsonObject { ["version"] = 1, ["def_id"] = J.I(chest["chest_id"]), ["items"] = items };
                // The gifts go to the buyer's alliance (the client lists them as the alliance's share): each member, the buyer too (or
                // the buyer alone outside an alliance), is given them at once, as an opened chest of them.
                JsonArray gifts = (JsonArray)chest["content"]["gifts"]?.DeepClone() ?? new JsonArray();
                string alliance = J.S(player.Kingdom["alliance"]);
                foreach (Player member in gifts.Count == 0 ? new List<Player>() : w.Players.Values.Where(m => m == player || (alliance != null && J.S(m.Kingdom["alliance"]) == alliance)).ToList())
                {
                    string gift = w.NewSecret();
                    member.Inventory["chests"][gift] = new JsonObject { ["version"] = 1, ["def_id"] = J.I(chest["chest_id"]), ["items"] = gifts.DeepClone() };
                    member.OpenChest(gift);
                }
                return new JsonObject { ["order"] = new JsonObject { ["chest_id"] = J.I(chest["chest_id"]), ["chest_order_id"] = uuid,
                    ["content"] = new JsonArray(new JsonObject { ["type"] = "U", ["contents"] = items.DeepClone() }, new JsonObject { ["type"] = "A", ["contents"] = gifts }) } };
            }
            case "hardware":
                return new JsonObject();
        }
        throw new Refusal(404, 500, "Unknown path.");
    }

    static JsonArray Chests(World w, IEnumerable<int> ids)
    {
        JsonArray all = (JsonArray)w.Load("chests.json")["chests"];
        return new JsonArray(all.Where(c => ids == null || ids.Contains(J.I(c["chest_id"]))).Select(c => c.DeepClone()).ToArray());
    }

    /// <summary>The boards rank the players (or alliances) of the world by what their state holds.</summary>
    static double Score(World w, string board, Player p)
    {
        switch (board)
        {
            case "battle_rating": return p.BattleRating();
            case "military": return p.Military["troop_pool"].AsObject().Sum(t => J.I(t.Value["count"])) + p.Commanders.Sum(c => J.Arr(c["army"]["troops"]).Sum(t => J.I(t["count"])));
            case "economy": return J.I(p.Kingdom["build_rating"]);
            case "kills": return J.I(p.Kingdom["longest_kill_streak"]);
            case "shrines_captured": return w.ShrinesOf(p.Id).Count;
            default: return p.Level;
        }
    }

    static JsonArray Board(World w, string board, bool alliances)
    {
        IEnumerable<(string id, double score)> scores = alliances
            ? w.Alliances.Select(a => (a.Key, J.Arr(a.Value["members"]).Select(m => w.PlayerById(J.S(m))).Where(m => m != null).Sum(m => Score(w, board, m))))
            : w.Players.Values.Select(pl => (pl.Id, Score(w, board, pl)));
        JsonArray rows = new JsonArray();
        int position = 1;
        foreach ((string id, double score) in scores.OrderByDescending(s => s.score).ThenBy(s => s.id))
            rows.Add(new JsonObject { ["delta"] = 0, ["position"] = position, ["rank"] = position++, ["score"] = score, ["id"] = id });
        return rows;
    }

    static JsonObject Leaderboards(World w, string kind, string arg, Dictionary<string, string> form)
    {
        bool userRanking = kind != "leaderboards";
        string type = userRanking ? kind : form.GetValueOrDefault("type", "player");
        string boards = userRanking ? form.GetValueOrDefault("leaderboards", "battle_rating,military,economy,kills") : arg ?? "";
        JsonArray ranking = new JsonArray();
        // Every board is refreshed on the hour of the server's clock: each answers the seconds to its next refresh.
        long refresh = 3600 - (long)w.Now.TimeOfDay.TotalSeconds % 3600;
        foreach (string board in boards.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            JsonArray rows = Board(w, board, type == "alliance");
            if (userRanking)
            {
                // The asked users' own rows, in the order asked (one id, or a comma list such as an alliance's members): the client
                // reads entry 0 as its own and sorts a list itself.
                rows = new JsonArray((arg ?? "").Split(',').Select(id => rows.FirstOrDefault(r => J.S(r["id"]) == id)).Where(r => r != null).Select(r => r.DeepClone()).ToArray());
            }
            else
            {
                int start = Math.Max(0, int.TryParse(form.GetValueOrDefault("start"), out int s) ? s : 0);
                int count = int.TryParse(form.GetValueOrDefault("count"), out int c) && c > 0 ? c : 50;
                rows = new JsonArray(rows.Skip(start).Take(count).Select(r => r.DeepClone()).ToArray());
            }
            ranking.Add(new JsonObject { ["name"] = board, ["entries"] = rows, ["time_remaining"] = refresh, ["cooldown"] = false });
        }
        return new JsonObject { ["type"] = type, ["ranking"] = ranking };
    }

    /// <summary>Tournaments run from a day ago to six days ahead (results displayed from the end); their results are the board they are scored by.</summary>
    static JsonObject Tournaments(World w, string[] args, Dictionary<string, string> form)
    {
        JsonObject all = new JsonObject();
        long now = new DateTimeOffset(w.Now).ToUnixTimeSeconds();
        foreach (JsonNode t in J.Arr(w.Load("tournaments.json")["tournaments"]))
        {
            JsonObject copy = (JsonObject)t.DeepClone();
            copy["schedule"] = new JsonObject { ["announce"] = now - 2 * 86400, ["delay"] = 0, ["display"] = now + 6 * 86400,
                ["start"] = now - 86400, ["end"] = now + 6 * 86400, ["next_start"] = null };
            all[J.S(t["config_id"])] = copy;
        }
        if (form.ContainsKey("include_past")) return new JsonObject { ["tournaments"] = all };
        string id = args.Length == 3 ? args[2] : args.Length > 0 ? args[0] : null;
        JsonObject tournament = all[id ?? ""] as JsonObject ?? throw new Refusal(404, 500, "Unknown tournament.");
        string[] source = J.S(tournament["source"]).Split(':');
        JsonArray rows = Board(w, source[0], source.Length > 2 && source[2] == "alliance");
        if (args.Length == 3)
        {
            int start = int.TryParse(form.GetValueOrDefault("start"), out int s) ? s : 0;
            int count = int.TryParse(form.GetValueOrDefault("count"), out int c) && c > 0 ? c : 50;
            JsonArray results = new JsonArray(rows.Skip(start).Take(count).Select(r => r.DeepClone()).ToArray());
            return new JsonObject { ["tournament"] = new JsonObject { ["config"] = tournament.DeepClone(), ["results"] = results }, ["chests"] = new JsonArray() };
        }
        HashSet<string> users = new HashSet<string>((args.Length > 1 ? args[1] : "").Split(','));
        return new JsonObject { ["ranking"] = new JsonArray(rows.Where(r => users.Contains(J.S(r["id"]))).Select(r => r.DeepClone()).ToArray()) };
    }
}
