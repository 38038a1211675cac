// Stand-in for the game server's world map (not the real server): four open regions of 64x64 tiles in each province's world,
// a fixed pattern of scenery, a few resource tiles, a shrine and the realm's king's tower (no king) in each region, and the
// players' kingdoms, in the tile shapes the client's tile parsers read (tiles, world_state).
using System.Text.Json.Nodes;

namespace StandIn.Servers;

public sealed partial class World
{
    public const int RegionSize = 64, ChunkSize = 16;
    static readonly int[][] RegionTiles = { new[] { 12, 30, 1, 1 }, new[] { 30, 12, 1, 2 }, new[] { 44, 52, 1, 3 }, new[] { 52, 44, 1, 0 }, new[] { 30, 30, 2, 0 }, new[] { 36, 36, 4, 0 } };
    public static readonly int[][] OpenRegions = { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 0, 1 }, new[] { 1, 1 } };
    readonly Dictionary<(int, int), JsonObject> _conquerables = new Dictionary<(int, int), JsonObject>();

    /// <summary>The provinces' worlds side by side along x (world i at i:0), one for each band of levels of the static model; each opens OpenRegions.</summary>
    public int Worlds { get { return J.Arr(StaticModel["config"]["map_config"]["world_bands"]).Count; } }

    int RegionsPerWorld { get { return J.I(StaticModel["map_data"]["world_size"]) / RegionSize; } }

    public bool IsOpenRegion(int rx, int ry) { return rx >= 0 && rx / RegionsPerWorld < Worlds && OpenRegions.Any(r => r[0] == rx % RegionsPerWorld && r[1] == ry); }

    static int Region(int tile) { return tile >= 0 ? tile / RegionSize : (tile - RegionSize + 1) / RegionSize; }

    public JsonObject WorldState()
    {
        JsonArray worlds = new JsonArray(), open = new JsonArray();
        for (int i = 0; i < Worlds; i++)
        {
            worlds.Add(J.Point(i, 0));
            open.Add(new JsonObject { ["world"] = J.Point(i, 0), ["regions"] = new JsonArray(OpenRegions.Select(r => (JsonNode)J.Point(i * RegionsPerWorld + r[0], r[1])).ToArray()) });
        }
        return new JsonObject { ["open_worlds"] = worlds, ["open_regions"] = open };
    }

    /// <summary>Scenery: trees and rocks on a fixed pattern, away from the kingdom grid (multiples of 8) and the special tiles.</summary>
    static bool IsScenery(int x, int y)
    {
        int lx = ((x % RegionSize) + RegionSize) % RegionSize, ly = ((y % RegionSize) + RegionSize) % RegionSize;
        if (lx % 8 == 0 || ly % 8 == 0) return false;
        if (RegionTiles.Any(t => Math.Abs(t[0] - lx) <= 1 && Math.Abs(t[1] - ly) <= 1)) return false;
        return (lx * 7 + ly * 13) % 19 == 0;
    }

    public JsonObject StaticGrid(int rx, int ry)
    {
        JsonArray tiles = new JsonArray();
        for (int ly = 0; ly < RegionSize; ly++)
            for (int lx = 0; lx < RegionSize; lx++)
            {
                int x = rx * RegionSize + lx, y = ry * RegionSize + ly;
                bool edge = lx == 0 || ly == 0 || lx == RegionSize - 1 || ly == RegionSize - 1;
                if (edge && (lx == RegionSize / 2 || ly == RegionSize / 2))
                    tiles.Add(new JsonObject { ["x"] = x, ["y"] = y, ["type"] = 6 });
                else if (IsScenery(x, y))
                    tiles.Add(new JsonObject { ["x"] = x, ["y"] = y, ["type"] = 2, ["type_id"] = (lx + ly) % 3 == 0 ? "rock" : "tree",
                        ["rotation"] = (lx * ly) % 4, ["variation"] = ((lx + 2 * ly) % 3 + 1).ToString() });
            }
        return new JsonObject { ["tiles"] = tiles };
    }

    JsonObject Conquerable(int x, int y)
    {
        int rx = Region(x), ry = Region(y);
        if (!IsOpenRegion(rx, ry)) return null;
        foreach (int[] t in RegionTiles)
        {
            (int, int) key = (rx * RegionSize + t[0], ry * RegionSize + t[1]);
            if (!_conquerables.ContainsKey(key))
                _conquerables[key] = new JsonObject { ["kind"] = t[2], ["res"] = t[3], ["level"] = 1 + (rx + ry) % 3, ["count"] = 5000,
                    ["rate"] = 600, ["owner"] = null, ["commander"] = -1, ["active_time"] = null };
        }
        return _conquerables.TryGetValue((x, y), out JsonObject tile) ? tile : null;
    }

    public int TileKind(int x, int y) { return J.I(Conquerable(x, y)?["kind"]); }

    public bool IsFreeTile(int x, int y)
    {
        return IsOpenRegion(Region(x), Region(y)) && !IsScenery(x, y) && Conquerable(x, y) == null
            && !Players.Values.Any(p => p.X == x && p.Y == y);
    }

    /// <summary>A squad arriving on a resource tile or shrine holds it unless another squad already does.</summary>
    public bool OccupyTile(Player player, int commander, int x, int y, DateTime at)
    {
        JsonObject tile = Conquerable(x, y);
        if (tile == null || (tile["owner"] != null && J.S(tile["owner"]) != player.Id)) return false;
        tile["owner"] = player.Id;
        tile["commander"] = commander;
        tile["active_time"] = J.Ts(at);
        MapChanged = Now;
        return true;
    }

    /// <summary>The squad leaves its tile; a resource tile's gathered amount goes home with it.</summary>
    public void LeaveTile(Player player, int commander, Dictionary<int, Dictionary<string, int>> carried)
    {
        foreach (KeyValuePair<(int, int), JsonObject> t in _conquerables)
        {
            if (J.S(t.Value["owner"]) != player.Id || J.I(t.Value["commander"]) != commander) continue;
            if (J.I(t.Value["kind"]) == 1)
            {
                int gathered = (int)Math.Min(J.D(t.Value["count"]), (Now - J.Time(t.Value["active_time"])).TotalHours * J.D(t.Value["rate"]));
                string[] names = { "ore", "food", "wood", "stone", "silver" };
                carried[commander] = new Dictionary<string, int> { [names[J.I(t.Value["res"])]] = gathered };
                t.Value["count"] = J.I(t.Value["count"]) - gathered;
            }
            t.Value["owner"] = null;
            t.Value["commander"] = -1;
            t.Value["active_time"] = null;
        }
    }

    public List<string> ShrinesOf(string userId)
    {
        return _conquerables.Where(t => J.I(t.Value["kind"]) == 2 && J.S(t.Value["owner"]) == userId).Select(t => t.Key.Item1 + ":" + t.Key.Item2).ToList();
    }

    JsonObject ConquerableTile(int x, int y, JsonObject t, string viewer)
    {
        string owner = J.S(t["owner"]);
        int kind = J.I(t["kind"]);
        JsonObject data = kind == 1
            ? new JsonObject { ["count"] = J.I(t["count"]), ["res"] = J.I(t["res"]), ["rate"] = J.I(t["rate"]), ["level"] = J.I(t["level"]) }
            : new JsonObject { ["type"] = kind == 4 ? 7 : (x + y) % 7, ["buff_id"] = 1 }; // (a tower: ShrineTypes.TOWER)
        JsonObject meta = kind == 1 ? new JsonObject { ["collectable"] = 0 } : new JsonObject { ["cmd_lvl"] = 0, ["cmd_ap"] = 0 };
        if (owner != null && kind == 1)
            meta["collectable"] = (int)Math.Min(J.D(t["count"]), (Now - J.Time(t["active_time"])).TotalHours * J.D(t["rate"]));
        return new JsonObject { ["x"] = x, ["y"] = y, ["type"] = 9, ["tile_info"] = new JsonObject { ["type"] = kind,
            ["state"] = owner == null ? 0 : owner == viewer ? 1 : 2, ["user_id"] = owner, ["commander_id"] = owner == null ? null : J.I(t["commander"]),
            ["active_time"] = t["active_time"]?.DeepClone(), ["tile_data"] = data, ["meta_data"] = meta } };
    }

    /// <summary>The tiles that change: kingdoms and the resource tiles, shrines and tower, as the viewer sees them.</summary>
    public JsonObject DynamicGrid(int rx, int ry, string viewer)
    {
        JsonArray tiles = new JsonArray();
        foreach (Player p in Players.Values)
            if (Region(p.X) == rx && Region(p.Y) == ry)
                tiles.Add(new JsonObject { ["x"] = p.X, ["y"] = p.Y, ["type"] = 1, ["user_id"] = p.Id });
        Conquerable(rx * RegionSize, ry * RegionSize);
        foreach (KeyValuePair<(int, int), JsonObject> t in _conquerables)
            if (Region(t.Key.Item1) == rx && Region(t.Key.Item2) == ry)
                tiles.Add(ConquerableTile(t.Key.Item1, t.Key.Item2, t.Value, viewer));
        JsonArray chunks = new JsonArray();
        for (int cy = 0; cy < RegionSize / ChunkSize; cy++)
            for (int cx = 0; cx < RegionSize / ChunkSize; cx++)
                chunks.Add(J.Point(rx * RegionSize / ChunkSize + cx, ry * RegionSize / ChunkSize + cy));
        return new JsonObject { ["tiles"] = tiles, ["updated_chunks"] = chunks, ["timestamp"] = J.Ts(Now) };
    }

    /// <summary>Shrines of a region, or those held by an alliance's members (without one, by the viewer).</summary>
    public JsonObject ShrineTiles(int? rx, int? ry, string alliance, string viewer)
    {
        if (rx.HasValue) Conquerable(rx.Value * RegionSize, ry.Value * RegionSize);
        JsonArray tiles = new JsonArray();
        foreach (KeyValuePair<(int, int), JsonObject> t in _conquerables)
        {
            if (J.I(t.Value["kind"]) != 2) continue;
            bool inRegion = rx.HasValue && Region(t.Key.Item1) == rx && Region(t.Key.Item2) == ry;
            bool held = !rx.HasValue && (alliance != null ? J.S(PlayerById(J.S(t.Value["owner"]))?.Kingdom["alliance"]) == alliance : J.S(t.Value["owner"]) == viewer);
            if (inRegion || held) tiles.Add(ConquerableTile(t.Key.Item1, t.Key.Item2, t.Value, viewer));
        }
        return new JsonObject { ["tiles"] = tiles };
    }

    /// <summary>Marches seen on the map of a region: every squad out whose path touches it.</summary>
    public JsonArray PublicPaths(int rx, int ry)
    {
        JsonArray paths = new JsonArray();
        foreach (Player p in Players.Values)
            foreach (JsonObject c in p.Commanders.Cast<JsonObject>())
            {
                JsonObject dd = c["deployment_data"] as JsonObject;
                if (dd == null || !J.Arr(dd["travel_path"]["points"]).Any(pt => Region(J.I(pt["x"])) == rx && Region(J.I(pt["y"])) == ry)) continue;
                int state = J.I(c["state"]);
                paths.Add(new JsonObject { ["uid"] = J.S(dd["battle_report"]), ["attacker"] = p.Id, ["defender"] = J.S(dd["target_data"]["target_id"]),
                    ["path_type"] = state == Player.RETURNING ? 1 : 0, ["travel_time"] = J.I(dd["travel_time"]),
                    ["travel_start"] = J.S(dd["travel_start"]), ["travel_path"] = dd["travel_path"].DeepClone(), ["commander_id"] = J.I(c["id"]) });
            }
        return paths;
    }
}
