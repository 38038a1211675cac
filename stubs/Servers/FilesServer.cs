// Stand-in for the game's file servers (CDN) and for the servers' operators (not the real servers): the endpoints
// document, the asset manifest and bundles, the localization files, the crafting manifest and plain pages under
// /files/, and small /admin/ paths that switch maintenance, the allowed client versions and the clock at run time,
// send an attack and show the players' state.
using System.Text;
using System.Text.Json.Nodes;

namespace StandIn.Servers;

public static class FilesServer
{
    public static void Map(WebApplication app, World w)
    {
        // EndpointManager asks <endpoints_url>/<build version>; every address points back at these stand-ins.
        app.MapGet("/files/endpoints/{version}", (HttpContext ctx) =>
        {
            string host = ctx.Request.Host.ToString(), http = "http://" + host;
            JsonObject endpoints = new JsonObject { ["game"] = http + "/game", ["accounts"] = http + "/platform", ["payments"] = http + "/platform",
                ["services"] = http + "/platform", ["assets"] = http + "/files/assets", ["localization"] = http + "/files/localization",
                ["chat"] = host, ["events"] = host, ["checkout"] = http + "/files/checkout.html", ["community"] = http + "/files/community.html" };
            return Json(endpoints);
        });

        // One bundle per data/bundles/<name>.json, in the Unity stand-in's bundle format {"assets": {"name": "text"}}.
        app.MapGet("/files/assets/assetManifest_{suffix}.json", () =>
        {
            JsonObject manifest = new JsonObject();
            foreach (string file in Directory.GetFiles(Path.Combine(w.DataDir, "bundles"), "*.json").OrderBy(f => f))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                manifest[name] = new JsonObject { ["defaultQuality"] = new JsonObject { ["fileName"] = name + ".bundle", ["version"] = 1,
                    ["crc"] = 0, ["attemptCount"] = 3, ["deferred"] = false } };
            }
            return Json(manifest);
        });
        app.MapGet("/files/assets/{name}.bundle", (string name) => Serve(Path.Combine(w.DataDir, "bundles", name + ".json"), "application/octet-stream"));
        app.MapGet("/files/{**file}", (string file) => Serve(Path.Combine(w.DataDir, "files", file), null));

        app.MapPost("/admin/maintenance", (bool on, string message) =>
        {
            lock (w.Lock) { w.Maintenance = on; w.MaintenanceMessage = message ?? ""; }
            StandInServers.Log("admin", "maintenance " + (on ? "on" : "off"));
            return Json(new JsonObject { ["maintenance"] = on });
        });
        app.MapPost("/admin/versions", (string allowed) =>
        {
            JsonArray versions = new JsonArray((allowed ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(v => (JsonNode)v.Trim()).ToArray());
            lock (w.Lock)
                foreach (string platform in w.Versions.Select(p => p.Key).ToList()) w.Versions[platform] = versions.DeepClone();
            StandInServers.Log("admin", "allowed versions " + allowed);
            return Json(w.Versions);
        });
        app.MapPost("/admin/clock", (double advance) =>
        {
            lock (w.Lock) w.ClockOffset += TimeSpan.FromSeconds(advance);
            StandInServers.Log("admin", "clock advanced by " + advance + " s");
            return Json(new JsonObject { ["now"] = J.Ts(w.Now) });
        });
        // Makes one kingdom (a neighbour nobody plays, say) march on another: an incoming attack that lands like any other.
        app.MapPost("/admin/attack", (string attacker, string target, string districts) =>
        {
            lock (w.Lock)
            {
                Player from = w.PlayerById(attacker), to = w.PlayerById(target);
                if (from == null || to == null) return Results.NotFound();
                try { from.Attack(to, districts); } catch (GameError e) { return Results.BadRequest(e.Message); }
                StandInServers.Log("admin", from.Name + " attacks " + to.Name);
                return Json(to.PendingBattles());
            }
        });
        app.MapGet("/admin/players", () =>
        {
            lock (w.Lock)
                return Json(new JsonArray(w.Players.Values.Select(p => (JsonNode)new JsonObject { ["account_id"] = p.Id, ["name"] = p.Name,
                    ["master_id"] = w.Accounts.TryGetValue(p.Id, out InstanceAccount a) ? a.MasterId : null }).ToArray()));
        });
        app.MapGet("/admin/players/{id}", (string id) =>
        {
            lock (w.Lock)
            {
                Player p = w.PlayerById(id);
                if (p == null) return Results.NotFound();
                p.Advance();
                JsonObject state = new JsonObject();
                p.AddState(state);
                state["notifications"] = p.NotificationList();
                state["pending_battles"] = p.PendingBattles();
                state["battle_results"] = new JsonArray(p.BattleResults.Select(r => r.DeepClone()).ToArray());
                state["scout_reports"] = new JsonArray(p.ScoutReports.Select(r => r.DeepClone()).ToArray());
                return Json(state);
            }
        });
    }

    static IResult Json(JsonNode node) { return Results.Text(J.Text(node), "application/json"); }

    static IResult Serve(string path, string contentType)
    {
        if (!File.Exists(path)) { StandInServers.Log("files", "missing " + path); return Results.NotFound(); }
        string type = contentType ?? (path.EndsWith(".json") ? "application/json" : path.EndsWith(".html") ? "text/html" : "text/plain");
        return Results.Bytes(File.ReadAllBytes(path), type);
    }
}

/// <summary>Stand-in for the analytics collector and the crash report (Sentry) server (not the real servers): they receive, log a line and answer 200.</summary>
public static class Collectors
{
    public static void Map(WebApplication app, World w)
    {
        // The analytics client posts msgpack; a registration is answered with the array RegisterResponse reads:
        // [success, error message, device token, id source].
        app.MapPost("/analytics/register", async (HttpContext ctx) =>
        {
            byte[] body = await Body(ctx);
            StandInServers.Log("analytics", "register, " + body.Length + " bytes");
            string token = w.NewSecret().Substring(0, 24);
            List<byte> answer = new List<byte> { 0x94, 0xC3, 0xC0 };
            foreach (string s in new[] { token, "server" })
            {
                answer.Add((byte)(0xA0 | s.Length));
                answer.AddRange(Encoding.ASCII.GetBytes(s));
            }
            return Results.Bytes(answer.ToArray(), "application/x-msgpack");
        });
        app.MapPost("/analytics/{**rest}", async (HttpContext ctx, string rest) =>
        {
            StandInServers.Log("analytics", rest + ", " + (await Body(ctx)).Length + " bytes");
            return Results.Bytes(new byte[] { 0x92, 0xC3, 0xC0 }, "application/x-msgpack");
        });
        app.MapPost("/sentry/{**rest}", async (HttpContext ctx, string rest) =>
        {
            string text = Encoding.UTF8.GetString(await Body(ctx));
            JsonObject evt = null;
            try { evt = JsonNode.Parse(text) as JsonObject; } catch (System.Text.Json.JsonException) { }
            StandInServers.Log("sentry", rest + ": " + (J.S(evt?["level"]) ?? "?") + " " + (J.S(evt?["message"]) ?? text.Length + " bytes"));
            return Results.Text(new JsonObject { ["id"] = J.S(evt?["event_id"]) ?? "" }.ToJsonString(), "application/json");
        });
    }

    static async Task<byte[]> Body(HttpContext ctx)
    {
        using MemoryStream m = new MemoryStream();
        await ctx.Request.Body.CopyToAsync(m);
        return m.ToArray();
    }
}
