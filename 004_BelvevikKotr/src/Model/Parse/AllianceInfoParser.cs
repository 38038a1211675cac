/*
 * Turns one alliance JSON object into an AllianceInfo. A JSON null returns the shared default
 * instance; otherwise a new object is built. From pending_members, members and shrines it keeps
 * only string elements and silently drops any other kind. The result is stamped with the current
 * UTC time and marked as not default.
 */
using Belvevik.Kotr.Model.Info;
using Belvevik.Server.Api;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Parse
{
    public class AllianceInfoParser : GSParser<AllianceInfo>
    {
        /// <summary>
        /// Empty because AllianceInfoListParser calls Parse directly rather than looking this
        /// parser up by key.
        /// </summary>
        public string Key
        {
            get
            {
                return "";
            }
        }

        public AllianceInfo Parse(JsonNode jsonInput)
        {
            if (jsonInput.type == JsonNode.Type.NULL)
            {
                // Every null input gets this same object, not a copy.
                return AllianceInfo._defaultAllianceInfo;
            }

            List<string> pendingMembers = new List<string>();
            foreach (JsonNode userNode in jsonInput.GetField("pending_members").list)
            {
                if (userNode.type == JsonNode.Type.STRING)
                    pendingMembers.Add(userNode.str);
            }

            List<string> members = new List<string>();
            foreach (JsonNode userNode in jsonInput.GetField("members").list)
            {
                if (userNode.type == JsonNode.Type.STRING)
                    members.Add(userNode.str);
            }

            List<string> shrines = new List<string>();
            foreach (JsonNode shrineNode in jsonInput.GetField("shrines").list)
            {
                if (shrineNode.type == JsonNode.Type.STRING)
                    shrines.Add(shrineNode.str);
            }

            // Name goes through GetNullableField, while Sigil falls back to null when the field is
            // absent or null. fetchTime reads the system clock directly, not an injected date
            // factory.
            return new AllianceInfo()
            {
                Name = jsonInput.GetNullableField("name").str,

                Sigil = jsonInput.HasFieldValue("sigil") ? jsonInput["sigil"].str : null,
                PendingMembers = pendingMembers,
                Shrines = shrines,
                Members = members,

                fetchTime = DateTime.UtcNow,
                _default = false
            };
        }
    }
}
