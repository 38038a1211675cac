/*
 * Turns the server's world state node into a WorldState model, answering to the "world_state" key.
 * Each open world point is added in list order, each open-region entry maps its world point to the
 * list of its region points, and each closing-region entry maps its region point to its parsed
 * closing time.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Parse
{
    /// <summary>
    /// Builds the WorldState: "open_worlds" (world points), "open_regions" (entries of a "world"
    /// point and its open "regions") and the optional "closing_regions" (entries of a "region"
    /// point and its "closing_time").
    /// </summary>
    public class WorldStateParser : BaseModelParser
    {
        public WorldStateParser(IDateTimeFactory dtf) : base(dtf) { }

        public override string Key { get { return "world_state"; } }

        public override GSModel Parse(JsonNode inputJson)
        {
            var worldState = new WorldState();

            foreach (JsonNode worldJson in inputJson["open_worlds"].list)
            {
                worldState.OpenWorldIds.Add(MapParserUtils.ParseMapPoint(worldJson));
            }

            foreach (JsonNode entryJson in inputJson["open_regions"].list)
            {
                var regions = new List<MapPoint>();
                foreach (JsonNode regionJson in entryJson["regions"].list)
                {
                    regions.Add(MapParserUtils.ParseMapPoint(regionJson));
                }
                // A repeated world point replaces the region list of the earlier entry.
                worldState.OpenRegionIds[MapParserUtils.ParseMapPoint(entryJson["world"])] = regions;
            }

            if (inputJson.HasFieldValue("closing_regions"))
            {
                foreach (JsonNode entryJson in inputJson["closing_regions"].list)
                {
                    // Closing times are read through DateTimeFactory.Parse; a repeated region
                    // keeps the last time given.
                    worldState.ClosingRegionIds[MapParserUtils.ParseMapPoint(entryJson["region"])] = DateTimeFactory.Parse(entryJson["closing_time"].str);
                }
            }

            return worldState;
        }
    }
}
