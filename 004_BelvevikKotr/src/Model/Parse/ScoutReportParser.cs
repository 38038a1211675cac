/*
 * Parses scout reports in two layers. ScoutReportListParser walks a JSON list, skips NULL entries,
 * and passes each report to one ScoutReportParser, casting the GSModel result back to ScoutReport
 * before adding it to the container. ScoutReportParser builds each report from the target id, a
 * name-keyed map of districts, the scout time, the spotted flag and the target level. Each
 * district holds resources, a wall level and an optional commander. Times use the KotrContext
 * singleton's DateTimeFactory, not the factory passed to the list parser.
 */
using System;
using Belvevik.Server.Api;
using Belvevik.Server.System;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model.Parse
{
    public class ScoutReportListParser : BaseModelParser
    {
        public ScoutReportListParser(IDateTimeFactory dtf) : base(dtf) { }

        public override string Key {
            get {
                return "scout_reports";
            }
        }

        override public GSModel Parse(JsonNode inputJson)
        {
            ScoutReportContainer container = new ScoutReportContainer();
            // One ScoutReportParser serves every report in the list; it has no fields, so no state
            // carries from one report to the next.
            ScoutReportParser reportParser = new ScoutReportParser();
            foreach (JsonNode report in inputJson.list)
            {
                if(report.type != JsonNode.Type.NULL)
                {
                    container.AddReport((ScoutReport) reportParser.Parse(report));
                }
            }
            return container;
        }
    }

    public class ScoutReportParser : GSParser<GSModel>
    {
        public string Key
        {
            get { return "scout_report"; }
        }

        public GSModel Parse(JsonNode inputJson)
        {
            return ParseScoutReport(inputJson);
        }

        private ScoutReport ParseScoutReport(JsonNode json)
        {
            ScoutReport report = new ScoutReport();
            report.TargetId = json.GetField("target_id").str;

            // Each district is added under its JSON key name, and its value is parsed by
            // ParseScoutedDistrict.
            foreach (string districtName in json["districts"].keys)
            {
                report.Districts.Add(districtName, ParseScoutedDistrict(json["districts"].GetField(districtName)));
            }
            report.ScoutTimeServer = KotrContext.Instance.DateTimeFactory.Parse(json.GetField("scout_time").str);
            report.Spotted = json["spotted"].b;
            report.TargetLevel = json["target_level"].i;
            return report;
        }

        private ScoutedDistrict ParseScoutedDistrict(JsonNode json)
        {
            return new ScoutedDistrict()
            {
                Resources = ParseScoutedResources(json.GetField("resources")),
                Commander = json["commander"].type != JsonNode.Type.NULL
                    ? ParseScoutedCommander(json.GetField("commander"))
                    : null,
                WallLevel = json.GetField("wall_level").i
            };
        }

        private ScoutedResources ParseScoutedResources(JsonNode json)
        {
            return new ScoutedResources()
            {
                Food = json.GetField("food").i,
                Stone = json.GetField("stone").i,
                Timber = json.GetField("timber").i,
                Ore = json.GetField("ore").i,
                Silver = json.GetField("silver").i
            };
        }

        private ScoutedCommander ParseScoutedCommander(JsonNode json)
        {
            return new ScoutedCommander()
            {
                Id = json.GetField("commander_id").i,
                Level = json.GetField("level").i,
                ArmySize = json.GetField("army_size").i,
                ArmyBreakdown = new ArmyBreakdownParser().Parse(json["army_breakdown"]),
                IsHealing = json.GetField("is_healing").b,
                CurrentKillStreak = json.GetField("current_kill_streak").i
            };
        }
    }
}
