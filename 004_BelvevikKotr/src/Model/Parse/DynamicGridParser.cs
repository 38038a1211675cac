/*
 * Registered under "dynamic_grid", it creates an empty DynamicGrid and lets the inherited
 * TileListParser.ParseTiles fill it. The tile handling is reused under a different key and target
 * model.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class DynamicGridParser : TileListParser
    {
        public DynamicGridParser(IDateTimeFactory datetimeFactory)
            : base(datetimeFactory)
        {

        }

        public override string Key
        {
            get 
            {
                return "dynamic_grid";
            }
        }

        public override GSModel Parse(JsonNode inputJson)
        {
            DynamicGrid dynamicGrid = new DynamicGrid();
            ParseTiles(inputJson, dynamicGrid);
            return dynamicGrid;
        }
    }
}
