using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
	/// <summary>
	/// Builds the report of what happened while the player was away.
	/// </summary>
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
			// District defense and keep defeat are read only when "battles_fought" is present, so
			// a reply without it yields an empty report.
			if (inputJson.HasField("battles_fought"))
			{
				var kingdomInfoParser = new KingdomInfoParser();
				foreach (string key in inputJson["battles_fought"].keys)
				{
					var jsonNode = inputJson["battles_fought"][key];
					loginReport.BattlesFought[key] = kingdomInfoParser.Parse(jsonNode["attacker_info"]);
				}
				var jsonNode2 = inputJson["district_defense_breakdown"];
				foreach (string key2 in jsonNode2.keys)
				{
					loginReport.DistrictDefenseBreakdown[key2] = new DistrictDefenseReport
					{
						CommanderId = jsonNode2[key2]["commander_id"].i,
						XpGained = jsonNode2[key2]["xp_gained"].i,
						WasAttacked = jsonNode2[key2]["was_attacked"].b
					};
				}
				// keep_defeat is optional; when absent the keep attacker fields stay unset.
				if (inputJson.HasField("keep_defeat"))
				{
					var jsonNode3 = inputJson["keep_defeat"];
					loginReport.KeepAttackerId = jsonNode3["attacker_id"].str;
					loginReport.ShieldExpiry = DateTimeFactory.Parse(jsonNode3["shield_expiry"].str);
					loginReport.ShieldDuration = jsonNode3["shield_duration"].i;
					loginReport.KeepAttacker = kingdomInfoParser.Parse(jsonNode3["attacker_info"]);
					loginReport.KeepAttackerAlliance = jsonNode3["alliance_name"].str;
					loginReport.KeepDefeatReport = jsonNode3["battle_id"].str;
				}
			}
			return loginReport;
		}
	}
}
