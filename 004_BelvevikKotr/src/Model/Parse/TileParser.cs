using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    /// <summary>
    /// Builds one map Tile from a tile node: "x", "y" and "type" (a TileType number), plus the data
    /// of that type: "type_id", "rotation" and "variation" for environment tiles, "user_id" for
    /// kingdoms and "tile_info" for conquerable tiles.
    /// </summary>
    public class TileParser : BaseModelParser
    {
        public TileParser(IDateTimeFactory datetimeFactory) : base(datetimeFactory) { }

        public override string Key { get { return "tile"; } }

        public override GSModel Parse(JsonNode inputJson)
        {
            return ParseTile(inputJson);
        }

        internal Tile ParseTile(JsonNode json)
        {
            Tile tile = new Tile();
            TileType type = (TileType)json["type"].i;
            tile.Init(json["x"].i, json["y"].i, type);

            switch (type)
            {
                case TileType.Environment:
                    tile.EnvironmentTileData = new EnvironmentTileData(json["type_id"].str, json["rotation"].i, json["variation"].str);
                    break;
                case TileType.Kingdom:
                    tile.KingdomTileData = new KingdomTileData(json["user_id"].str);
                    break;
                case TileType.Conquerable:
                    tile.ConquerableTileData = ParseConquerableTileData(json["tile_info"]);
                    break;
                case TileType.SpawnPoint:
                    tile.SpawnTileData = new SpawnTileData();
                    break;
                case TileType.Portal:
                    tile.PortalTileData = new PortalTileData();
                    break;
                // Null, block and spawn block tiles carry no data.
                default:
                    break;
            }
            return tile;
        }

        /// <summary>
        /// Reads a conquerable tile node: "type" (ConquerableType), "state" (ConquerableTileState),
        /// "user_id" and "commander_id" of the occupier (null when free), "active_time" (null when
        /// free), and the raw "tile_data" and "meta_data" objects.
        /// </summary>
        public ConquerableTileData ParseConquerableTileData(JsonNode json)
        {
            var data = new ConquerableTileData();
            data.Type = (ConquerableType)json["type"].i;
            data.State = (ConquerableTileState)json["state"].i;
            data.UserId = json.HasFieldValue("user_id") ? json["user_id"].str : null;
            data.CommanderId = json.HasFieldValue("commander_id") ? json["commander_id"].i : -1;
            if (json.HasFieldValue("active_time"))
            {
                data.ActiveTime = DateTimeFactory.Parse(json["active_time"].str);
            }
            ReadRawValues(json["tile_data"], data.TileData);
            if (json.HasFieldValue("meta_data"))
            {
                ReadRawValues(json["meta_data"], data.MetaData);
            }
            return data;
        }

        private void ReadRawValues(JsonNode json, Dictionary<string, object> values)
        {
            foreach (string key in json.keys)
            {
                values[key] = json[key].ToObject<object>();
            }
        }
    }
}
