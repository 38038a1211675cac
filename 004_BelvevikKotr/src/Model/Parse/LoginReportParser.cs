/*
 * Fills a LoginReport from the "login_report" JSON, but only when battles_fought is present;
 * without it every section, including the district breakdown and keep defeat, is left empty.
 * Attacker summaries reuse one KingdomInfoParser, so a null attacker_info yields the shared
 * default KingdomInfo.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
	public class LoginReportParser : BaseModelParser
	{
		public override string Key
		{
			get
			{
				return "login_report";
			}
		}

		public LoginReportParser(IDateTimeFactory dtf) : base(dtf)
		{
		}

		public override GSModel Parse(JsonNode inputJson)
		{
			var loginReport = new LoginReport();
			if (inputJson.HasField("battles_fought"))
			{
				var kingdomInfoParser = new KingdomInfoParser();
				foreach (string key in inputJson["battles_fought"].keys)
				{
					var battleJson = inputJson["battles_fought"][key];
					// Each battle is stored under its JSON key, and attacker_info is the only part
					// of it that is read.
					loginReport.BattlesFought[key] = kingdomInfoParser.Parse(battleJson["attacker_info"]);
				}
				var breakdownJson = inputJson["district_defense_breakdown"];
				foreach (string districtKey in breakdownJson.keys)
				{
					loginReport.DistrictDefenseBreakdown[districtKey] = new DistrictDefenseReport
					{
						CommanderId = breakdownJson[districtKey]["commander_id"].i,
						XpGained = breakdownJson[districtKey]["xp_gained"].i,
						WasAttacked = breakdownJson[districtKey]["was_attacked"].b
					};
				}
				// Keep-defeat details are optional even when battles are present.
				if (inputJson.HasField("keep_defeat"))
				{
					var keepDefeatJson = inputJson["keep_defeat"];
					loginReport.KeepAttackerId = keepDefeatJson["attacker_id"].str;
					loginReport.ShieldExpiry = DateTimeFactory.Parse(keepDefeatJson["shield_expiry"].str);
					loginReport.ShieldDuration = keepDefeatJson["shield_duration"].i;
					loginReport.KeepAttacker = kingdomInfoParser.Parse(keepDefeatJson["attacker_info"]);
					loginReport.KeepAttackerAlliance = keepDefeatJson["alliance_name"].str;
					loginReport.KeepDefeatReport = keepDefeatJson["battle_id"].str;
				}
			}
			return loginReport;
		}
	}
}
