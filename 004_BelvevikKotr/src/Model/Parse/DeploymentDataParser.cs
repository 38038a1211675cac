/*
 * Parses one deployment into DeploymentData: travel time, start, path, battle report id,
 * deployment type, recall flag, optional bonus spoils and target data. The start time goes through
 * the KotrContext singleton's date factory because this parser has none injected, and the path is
 * delegated to MapParserUtils.
 */
using Belvevik.Server.Api;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Controller;

namespace Belvevik.Kotr.Model.Parse
{
    public class DeploymentDataParser : GSParser<DeploymentData>
    {
        public string Key
        {
            get
            {
                return "";
            }
        }

        public DeploymentData Parse(JsonNode json)
        {
            DeploymentData data = new DeploymentData();
            data.TravelTime = json.GetField("travel_time").l;
            data.TravelStartServer = KotrContext.Instance.DateTimeFactory.Parse(json.GetField("travel_start").str);
            data.Path = MapParserUtils.ParsePath(json.GetField("travel_path"));
            data.BattleReportId = json.GetField("battle_report").str;
            data.DeploymentType = (BType)json.GetField("deployment_type").i;
            data.IsRecalled = json.GetField("recalled").b;

            // BonusSpoils stays unset when the field is absent or null.
            if (json.HasFieldValue("bonus_spoils"))
            {
                data.BonusSpoils = new SpoilsParser().Parse(json.GetField("bonus_spoils"));
            }

            // Every target_data value is stored as its string form under the same key; a repeated
            // key overwrites the earlier value.
            foreach(string key in json.GetField("target_data").keys){
                data.TargetData[key] = json.GetField("target_data")[key].str;
            }

            return data;
        }
    }
}
