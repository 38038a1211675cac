using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    /// <summary>
    /// Parses a list of map tiles: "tiles" (tile nodes as TileParser reads them), and optionally
    /// "updated_chunks" (chunk points whose tiles the list replaces) and "timestamp" (the server's
    /// time of the update). Its own key carries the partial map updates that follow the
    /// "map_state" request data, given as a plain TileContainer so the realm service is notified.
    /// </summary>
    public class TileListParser : TileParser
    {
        public TileListParser(IDateTimeFactory datetimeFactory) : base(datetimeFactory) { }

        public override string Key { get { return "map_state"; } }

        public override GSModel Parse(JsonNode inputJson)
        {
            TileContainer container = new TileContainer();
            ParseTiles(inputJson, container);
            return container;
        }

        /// <summary>
        /// Null entries are skipped; a later tile at the same position replaces an earlier one.
        /// </summary>
        protected void ParseTiles(JsonNode inputJson, TileContainer container)
        {
            foreach (JsonNode tileJson in inputJson["tiles"].list)
            {
                if (tileJson.type != JsonNode.Type.NULL)
                {
                    Tile tile = ParseTile(tileJson);
                    container.Tiles[tile.Id] = tile;
                }
            }

            if (inputJson.HasFieldValue("updated_chunks"))
            {
                foreach (JsonNode chunkJson in inputJson["updated_chunks"].list)
                {
                    container.UpdatedChunks.Add(MapParserUtils.ParseMapPoint(chunkJson));
                }
            }

            if (inputJson.HasFieldValue("timestamp"))
            {
                container.ServerTimestamp = inputJson["timestamp"].str;
            }
        }
    }
}
