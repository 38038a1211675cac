/*
 * Builds BuffDynamicModels from the "buff_groups" payload. It reads user-level and alliance-level
 * lists of buff groups and a "cmd" object whose keys are commander ids, each holding its own list.
 * Every group is reduced to an id and a count of uses left.
 */
using System.Collections.Generic;
using Belvevik.Server.Api;
using Belvevik.Server.System;
using Belvevik.Kotr.Buffs;

namespace Belvevik.Kotr.Model.Parse
{
    public class BuffGroupParser : BaseModelParser
    {
        public BuffGroupParser(IDateTimeFactory dtf)
            : base(dtf) { }
        
        public override string Key
        {
            get
            {
                return "buff_groups";
            }
        }

        public override GSModel Parse(JsonNode inputJson)
        {
            BuffDynamicModels groups = new BuffDynamicModels();
            foreach (JsonNode node in inputJson["user"].list)
            {
                groups.UserGroups.Add(ParseBuffGroup(node));
            }
            foreach (JsonNode node in inputJson["alliance"].list)
            {
                groups.AllianceGroups.Add(ParseBuffGroup(node));
            }
            JsonNode cmdNode = inputJson["cmd"];
            foreach (string commanderId in cmdNode.keys)
            {
                // Commander ids arrive as string keys; int.Parse throws FormatException on
                // anything non-numeric.
                int id = int.Parse(commanderId);
                // Assigning a fresh list per key means that keys parsing to the same number, such
                // as "3" and "03", keep only the later key's groups.
                groups.CommanderGroups[id] = new List<BuffGroup>();
                foreach (JsonNode node in inputJson["cmd"][commanderId].list)
                {
                    groups.CommanderGroups[id].Add(ParseBuffGroup(node));
                }
            }

            return groups;
        }

        private BuffGroup ParseBuffGroup(JsonNode json)
        {
            return new BuffGroup() 
            {
                Id = json["id"].i,
                UsesLeft = json["uses_left"].i
            };
        }
    }
}
