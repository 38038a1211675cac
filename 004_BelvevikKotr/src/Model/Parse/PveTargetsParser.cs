/*
 * Reads a user's PvE targets. Parse takes user_id, then walks the targets list and parses only
 * entries whose JSON type is OBJECT. ParseTarget fills position, level, resource type and loot
 * tier, plus the optional loot_time and chance_loot_level fields; loot_time is parsed with the
 * base DateTimeFactory. ResourceAmount is generated locally rather than read from the JSON.
 */
using System;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class PveTargetsParser : BaseModelParser
    {
        public PveTargetsParser(IDateTimeFactory dtf) : base(dtf) { }

        public override string Key
        {
            get
            {
                return "pve_targets";
            }
        }

        public override GSModel Parse(JsonNode inputJson)
        {
            Targets targets = new Targets();
            targets.UserId = inputJson["user_id"].str;
            foreach (JsonNode targetJson in inputJson["targets"].list)
            {
                // Any node that is not an OBJECT, such as a null slot, is skipped without error.
                if (targetJson.type == JsonNode.Type.OBJECT)
                {
                    targets.TargetList.Add(ParseTarget(targetJson));
                }
            }
            return targets;
        }

        private Target ParseTarget(JsonNode json)
        {
            Target target = new Target();
            target.Id = json["id"].str;
            target.Position = new MapPoint(json["position"]["x"].i, json["position"]["y"].i);
            target.Level = json["level"].i;
            string resourceType = json["resource_type"].str;
            // The server name "WOOD" is rewritten to "TIMBER" before Enum.Parse. This Enum.Parse
            // call is case-sensitive, so any name that does not exactly match a ResourceTypes
            // member throws ArgumentException.
            if("WOOD".Equals(resourceType))
            {
                resourceType = "TIMBER";
            }
            target.ResourceType = (ResourceTypes) Enum.Parse(typeof (ResourceTypes), resourceType);
            // This is a random multiple of the level and is not read from the server. At level 0
            // it is always 0, and the multiplier is kept below int.MaxValue / level so that the
            // product fits an int.
            target.ResourceAmount = target.Level * new Random().Next(int.MaxValue / Math.Max(target.Level, 1));
            // Both of these fields are optional. When either is absent, LootTimeServer or
            // ChanceLootLevel keeps the default value of the new Target.
            if (json.HasField("loot_time"))
            {
                target.LootTimeServer = DateTimeFactory.Parse(json["loot_time"].str);
            }
            if (json.HasField("chance_loot_level"))
            {
                target.ChanceLootLevel = json["chance_loot_level"].i;
            }
            target.LootTier = json["loot_tier"].i;
            return target;
        }
    }
}
