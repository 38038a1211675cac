/*
 * Converts the server's army-composition fractions into whole percentages, and copies army_size
 * only when the field exists.
 */
using System;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model.Parse
{
    public class ArmyBreakdownParser : GSParser<ArmyBreakdown>
    {
        public string Key
        {
            get
            {
                return "";
            }
        }

        public ArmyBreakdown Parse(JsonNode json)
        {
            ArmyBreakdown result = new ArmyBreakdown();
            // Each fraction is multiplied by 100 and rounded with Math.Round's default to-even
            // rule. For example, 0.256 becomes 25.6 and then 26, while 0.125 becomes 12.5 and then
            // 12.
            result.Infantry = (int)Math.Round((double)(json["infantry"].f*100));
            result.Ranged = (int)Math.Round((double)(json["ranged"].f*100));
            result.Cavalry = (int)Math.Round((double)(json["cavalry"].f*100));
            result.Monster = (int)Math.Round((double)(json["monster"].f*100));
            result.MonsterHunter = (int)Math.Round((double)(json["hunter"].f*100));
            // Without this field, ArmySize keeps whatever default ArmyBreakdown gives it.
            if (json.HasField("army_size"))
            {
                result.ArmySize = json["army_size"].i;
            }
            return result;
        }
    }
}
