/*
 * Fills a StaticGrid through the ParseTiles routine inherited from TileListParser, the same path
 * ShrineTileListParser uses with its own container. Key is "static_grid".
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class StaticGridParser : TileListParser
    {
        public StaticGridParser(IDateTimeFactory datetimeFactory) : base(datetimeFactory) { }

        public override string Key { get { return "static_grid"; } }

        public override GSModel Parse(JsonNode inputJson)
        {            
            StaticGrid container = new StaticGrid();
            ParseTiles(inputJson, container);
            return container;
        }
    }
}
