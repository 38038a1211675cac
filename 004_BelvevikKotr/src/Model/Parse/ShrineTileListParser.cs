/*
 * Fills a ShrineTileContainer through the ParseTiles routine inherited from TileListParser. Only
 * the container type and the Key "shrine_tiles" set it apart from StaticGridParser.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class ShrineTileListParser : TileListParser
    {
        public ShrineTileListParser(IDateTimeFactory datetimeFactory) : base(datetimeFactory) { }

        public override string Key { get { return "shrine_tiles"; } }

        public override GSModel Parse(JsonNode inputJson)
        {            
            ShrineTileContainer container = new ShrineTileContainer();
            ParseTiles(inputJson, container);
            return container;
        }
    }
}
