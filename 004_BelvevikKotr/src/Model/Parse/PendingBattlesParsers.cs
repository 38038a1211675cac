/*
 * Turns a JSON list of pending battles into a PendingBattles model. Parse walks the list, skips
 * entries whose JSON type is NULL, and hands each remaining node to ParsePendingBattle. That
 * method fills a Battle from its required fields, then from an optional attacker path and an
 * optional incoming_attack_info block. Times are parsed through the DateTimeFactory given to the
 * base parser, and the commanders list is reduced to one BattleArmies by ParseBattleArmies.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.Battles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Server.Api;
using Belvevik.Server.System;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model.Parse
{
    public class PendingBattlesParsers : BaseModelParser
    {
        public PendingBattlesParsers(IDateTimeFactory dtf) : base(dtf) { }

        public override string Key
        {
            get { return "pending_battles"; }
        }

        public override GSModel Parse(JsonNode inputJson)
        {
            var battles = new List<Battle>();
            foreach (var battle in inputJson.list)
            {
                // NULL entries are dropped, so the result can hold fewer battles than the input
                // list has slots; for example, [b1, null, b2] gives two battles.
                if(!(battle as JsonNode ).type.Equals(JsonNode.Type.NULL))
                {
                    battles.Add(this.ParsePendingBattle((JsonNode) battle));
                }
            }
            return new PendingBattles(battles);
        }

        private Battle ParsePendingBattle(JsonNode json)
        {
            var battle = new Battle();
            battle.Id = json["_id"].str;
            battle.AttackerUserId = json["attacker_id"].str;
            battle.AttackerRaceId = "TRINITY";
            battle.DefenderUserId = json["defender_id"].str;
			// battle_type is optional. When it is absent, battleType stays 0, and that 0 is then
			// cast to BType like any other value.
			var battleTypeNode = json.GetNullableField("battle_type");
			var battleType = 0;
			if(battleTypeNode != null)
			{
				battleType = battleTypeNode.i;
			}
            var creationTime = DateTimeFactory.Parse(json["created"].str);
            var attackerTravelDuration = (int)json["attacker_travel_duration"].n;
            var defenderWarningDelta = (int)json["defender_warning_delta"].n;
            var attackerArmies = this.ParseBattleArmies(json["attacking_commanders"]);
            TravelPath path = null;
            MapPoint attackerPos = null;
			// Path and AttackerPosition stay null when attacker_path is missing. When it is
			// present, the attacker position is the first point of the parsed path, so that path
			// must hold at least one point.
			if(json.HasField("attacker_path"))
			{
				path = MapParserUtils.ParsePath(json.GetField("attacker_path"));
				attackerPos = path.Points[0];
			}
            battle._battleType = (BType)battleType;
            battle.AttackerArmies = attackerArmies;
            battle.ServerStartTime = creationTime;
            battle.AttackerTravelDuration = attackerTravelDuration;
            battle.DefenderWarningDelta = defenderWarningDelta;
            // These literal strings stay on the battle unless incoming_attack_info supplies
            // attacker_name below. DefenderName is not overwritten anywhere in this method.
            battle.AttackerName = "attacker_name";
            battle.DefenderName = "defender_name";
            battle.AttackerPosition = attackerPos;
            battle.Path = path;
            battle.IsAttacker = json["is_attacker"].b;
            
            // Each field in incoming_attack_info is read with GetNullableField and copied only
            // when non-null. A missing field leaves the Battle's earlier value, so AttackerName
            // keeps its literal when the block has no attacker_name.
            if (json.HasField("incoming_attack_info"))
            {
                var incomingInfo = json.GetNullableField("incoming_attack_info");
                var atkName = incomingInfo.GetNullableField("attacker_name");
                var atkLevel = incomingInfo.GetNullableField("attacker_level");
                var totalAp = incomingInfo.GetNullableField("total_ap");
                var currAp = incomingInfo.GetNullableField("current_ap");
                var targets = incomingInfo.GetNullableField("targets");
                var cmdLevel = incomingInfo.GetNullableField("cmd_lvl");
                var cmdId = incomingInfo.GetNullableField("cmd_id");
                var atkCmdState = incomingInfo.GetNullableField("state");
                if (atkName != null)
                    battle.AttackerName = atkName.str;

                if (atkLevel != null)
                    battle.AttackerLevel = atkLevel.i;

                if (totalAp != null)
                    battle.TotalAp = totalAp.i;

                if (currAp != null)
                    battle.CurrentAp = currAp.i;

                if (targets != null)
                {
                    var names = new List<string>();
                    // Each target node is taken as a plain string, and the list keeps the JSON
                    // order.
                    foreach (JsonNode target in targets.list)
                    {
                        names.Add(target.str);
                    }
                    battle.Targets = names;
                }

                if (cmdLevel != null)
                    battle.AttackerCommanderLevel = cmdLevel.i;

                if (cmdId != null)
                    battle.AttackerCommanderId = cmdId.i;

                if (atkCmdState != null)
                    battle.IncomingAttackState = atkCmdState.i;
            }
            return battle;
        }

        private BattleArmies ParseBattleArmies(JsonNode json)
        {
            // Only the first element of attacking_commanders is read. Its integer goes into
            // BattleArmies with an empty string as the second argument, and any further commanders
            // are ignored.
            return new BattleArmies(((JsonNode)json.list[0]).i, "");
        }
    }
}
