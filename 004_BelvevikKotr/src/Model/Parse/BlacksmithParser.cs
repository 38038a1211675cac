/*
 * Parses the "blacksmith" payload into a Blacksmith model. It reads XP as a long and level as an
 * int, then appends the integer ids of researched items and available sets, skipping JSON nulls in
 * both arrays.
 */
using Belvevik.Kotr.Model.Items;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class BlacksmithParser : BaseModelParser
    {
        public BlacksmithParser(IDateTimeFactory dtf)
            : base(dtf) { }

        public override string Key
        {
            get
            {
                return "blacksmith";
            }
        }
        public override GSModel Parse(JsonNode inputJson)
        {
            Blacksmith bs = new Blacksmith();
            // XP is read as a long, unlike the int fields elsewhere.
            bs.XP = inputJson["xp"].l;
            bs.Level = inputJson["level"].i;

            foreach (JsonNode item in inputJson["researched_items"].list)
            {
                if (item.type == JsonNode.Type.NULL)
                    continue;
                bs.ResearchedItems.Add(item.i);
            }

            foreach (JsonNode item in inputJson["available_sets"].list)
            {
                if (item.type == JsonNode.Type.NULL)
                    continue;
                bs.AvailableSets.Add(item.i);
            }
            return bs;
        }
    }
}
