// Stand-in for the game's servers' shared memory (not the real servers): the accounts, sessions, players, alliances,
// chat-free settings and clock that the platform, game and files stand-ins share, kept in memory only.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn.Servers;

/// <summary>A sign-in method of a master account: source ("android", "login", "google_plus"...), user name, password.</summary>
public sealed class AuthMethod
{
    public string Source, Username, Password;
}

public sealed class MasterAccount
{
    public string Id;
    public readonly List<AuthMethod> Methods = new List<AuthMethod>();
    public readonly List<InstanceAccount> Instances = new List<InstanceAccount>();
}

/// <summary>The account of one game instance; its id is also the kingdom's user id on the game server.</summary>
public sealed class InstanceAccount
{
    public string Id, MasterId, Name;
    public int InstanceId = 1;
    public bool TosAccepted;
    public List<string> Topics = new List<string>();
}

public sealed partial class World
{
    public readonly object Lock = new object();
    public readonly string DataDir;
    /// <summary>http://127.0.0.1:port, the address the stand-ins answer on.</summary>
    public string BaseUrl;
    public readonly JsonObject StaticModel, CraftingModel;
    public TimeSpan ClockOffset = TimeSpan.Zero;
    public bool Maintenance;
    public string MaintenanceMessage = "";
    public JsonObject Versions;
    public DateTime MapChanged;
    /// <summary>Kingdoms made from now on start with the tutorial done (as after skip_tutorial), for tests of the free game.</summary>
    public bool NewPlayersPastTutorial;

    public readonly List<MasterAccount> Masters = new List<MasterAccount>();
    public readonly Dictionary<string, MasterAccount> MasterSessions = new Dictionary<string, MasterAccount>();
    public readonly Dictionary<string, InstanceAccount> InstanceSessions = new Dictionary<string, InstanceAccount>();
    /// <summary>Game sessions by the time of their last keep-alive (the client's session tracker).</summary>
    public readonly Dictionary<string, DateTime> TrackedSessions = new Dictionary<string, DateTime>();
    public readonly Dictionary<string, InstanceAccount> Accounts = new Dictionary<string, InstanceAccount>();
    public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
    public readonly Dictionary<string, JsonObject> Alliances = new Dictionary<string, JsonObject>();
    int _next = 1000;

    public World(string dataDir)
    {
        DataDir = dataDir;
        StaticModel = (JsonObject)Load("static_model.json");
        CraftingModel = (JsonObject)Load("static_crafting_model.json");
        Versions = (JsonObject)Load("versions.json");
        MapChanged = Now;
        // Neighbouring kingdoms that nobody signs in with, so that a single player has kingdoms to see, scout and
        // attack, and an alliance to join (its NPC leader accepts at once).
        string alliance = NewId("alliance");
        Alliances[alliance] = new JsonObject { ["name"] = "The Old Guard", ["sigil"] = null, ["members"] = new JsonArray(),
            ["pending_members"] = new JsonArray(), ["shrines"] = new JsonArray(), ["npc"] = true };
        foreach (string name in new[] { "Northwatch", "Eastmere", "Southfold" })
        {
            InstanceAccount npc = new InstanceAccount { Id = NewId("npc"), MasterId = null, Name = name, TosAccepted = true };
            Accounts[npc.Id] = npc;
            Player p = PlayerOf(npc);
            if (name != "Southfold")
            {
                p.Kingdom["alliance"] = alliance;
                ((JsonArray)Alliances[alliance]["members"]).Add(npc.Id);
            }
        }
    }

    public DateTime Now { get { return DateTime.UtcNow + ClockOffset; } }

    public string NewId(string prefix) { return prefix + "-" + (++_next).ToString(CultureInfo.InvariantCulture); }

    public string NewSecret() { return Guid.NewGuid().ToString("N"); }

    public JsonNode Load(string file) { return JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, file))); }

    /// <summary>The game player of an instance account, made with a new kingdom the first time it is asked for.</summary>
    public Player PlayerOf(InstanceAccount account)
    {
        Player p;
        if (!Players.TryGetValue(account.Id, out p))
        {
            p = new Player(this, account.Id, account.Name, Players.Count);
            Players[account.Id] = p;
            MapChanged = Now;
        }
        return p;
    }

    public Player PlayerById(string id)
    {
        Player p;
        return id != null && Players.TryGetValue(id, out p) ? p : null;
    }

    public Player PlayerByName(string name)
    {
        return Players.Values.FirstOrDefault(p => J.S(p.Kingdom["name"]) == name);
    }
}

/// <summary>Small helpers over System.Text.Json.Nodes: typed reads, server timestamps, form bodies.</summary>
public static class J
{
    static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    /// <summary>The JSON text, with quotes and non-ASCII letters written as themselves.</summary>
    public static string Text(JsonNode n) { return n.ToJsonString(Plain); }

    /// <summary>Server times are written without the 'T', so the client's JSON reader keeps them as strings for its own parser.</summary>
    public static string Ts(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture); }

    public static DateTime Time(JsonNode n)
    {
        return DateTime.Parse(S(n), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
    }

    public static double D(JsonNode n)
    {
        if (n == null) return 0;
        string s = n.ToJsonString().Trim('"');
        double d;
        if (s == "true") return 1;
        return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
    }

    public static int I(JsonNode n) { return (int)Math.Round(D(n)); }

    public static long L(JsonNode n) { return (long)Math.Round(D(n)); }

    public static bool B(JsonNode n) { return n != null && n.ToJsonString() == "true"; }

    public static string S(JsonNode n)
    {
        if (n == null) return null;
        if (n is JsonValue v && v.TryGetValue<string>(out string s)) return s;
        return n.ToJsonString();
    }

    public static JsonArray Arr(JsonNode n) { return n as JsonArray ?? new JsonArray(); }

    /// <summary>The element at index, or null when the node is no array or the index is outside it.</summary>
    public static JsonNode At(JsonNode n, int index) { return n is JsonArray a && index >= 0 && index < a.Count ? a[index] : null; }

    public static JsonObject Point(int x, int y) { return new JsonObject { ["x"] = x, ["y"] = y }; }

    /// <summary>A form body (a=1&amp;b=2) or query string as a dictionary.</summary>
    public static Dictionary<string, string> Form(string body)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        foreach (string pair in (body ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
            form[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
        }
        return form;
    }
}
