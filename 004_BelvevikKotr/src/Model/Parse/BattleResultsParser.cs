/*
 * Parses the "battle_results" array into BattleResults, skipping null entries and keeping array
 * order. Each result gathers both sides' kingdom results, with commander results keyed by integer
 * id. It also reads spoils through SpoilsParser, targets, wall levels, optional modifiers and a
 * battle log grouped by battle id and then by round. After parsing, streak flags are pushed down
 * to commanders, and attacker slots are scanned for the slave-wagon unit. Times go through the
 * date factory inherited from the base parser.
 */
using Belvevik.Kotr.Model.Battles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;
using Belvevik.Server.System;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Parse
{
    public class BattleResultsParser : BaseModelParser
    {
        public BattleResultsParser(IDateTimeFactory dtf)
            : base(dtf)
        {
        }

        public override string Key
        {
            get
            {
                return "battle_results";
            }
        }

        public override GSModel Parse(JsonNode inputJson)
        {
            List<BattleResult> parsedResults = new List<BattleResult>();
            foreach (JsonNode jsonBattleResult in inputJson.list)
            {
                if (jsonBattleResult.type == JsonNode.Type.NULL) 
                    continue;

                BattleResult battleResult = ParseBattleResult(jsonBattleResult);
                parsedResults.Add(battleResult);
            }

            return new BattleResults(parsedResults, 0);
        }

        private BattleResult ParseBattleResult(JsonNode json)
        {
            BattleResult result = new BattleResult();
            result.Id = json["_id"].str;
            // Uses the injected factory from the base class, so tests can control how server time
            // strings become DateTime values.
            result.ServerBattleTime = DateTimeFactory.Parse(json["battle_time"].str);
            result._battleType = (BType)json["battle_type"].i;
            result.DefenderResult = ParseKingdomBattleResult(json["defender_result"]);
            result.AttackerResult = ParseKingdomBattleResult(json["attacker_result"]);
            result.Spoils = new SpoilsParser().Parse(json["spoils"]);
            // IsPve is derived from the cast battle type rather than read from JSON, so it always
            // agrees with _battleType.
            result.IsPve = result._battleType == BType.PVE;
            result.IsCrossRealm = json["cross_realm"].b;
            result.IsAttacker = json["is_attacker"].b;
            result.BattleLog = ParseBattleLog(json["battle_log"]);

            // Defender commanders always get both flags cleared, whatever the defender side's own
            // StreakLost and StreakIncreased say.
            foreach (KeyValuePair<int, CommanderBattleResult> cid in result.DefenderResult.CommanderResults)
            {
                cid.Value.StreakGained = false;
                cid.Value.StreakLost = false;
            }

            // Every attacker commander copies the same side-level flags, so they never differ
            // between commanders.
            foreach (KeyValuePair<int, CommanderBattleResult> cid in result.AttackerResult.CommanderResults)
            {

                cid.Value.StreakGained = result.AttackerResult.StreakIncreased;
                cid.Value.StreakLost = result.AttackerResult.StreakLost;

                foreach (UnitBattleResult ubr in cid.Value.Slots)
                {
                    // The break leaves only this commander's slot loop. Later commanders are still
                    // scanned, but HasSlaveWagon stays true once set.
                    if (ubr.UnitId == BattleResult.SLAVE_WAGON_ID)
                    {
                        result.HasSlaveWagon = true;
                        break;
                    }
                }
            }

            // For resource-tile battles each target is an integer cast to ResourceTypes and turned
            // into its member name in lower case. An integer with no named member becomes its
            // digits. Other battle types take targets as plain strings.
            if (result._battleType == BType.RESOURCE_TILE)
            {
                foreach (JsonNode resource in json["targets"].list)
                {
                    result.Targets.Add(((ResourceTypes)resource.i).ToString().ToLowerInvariant());
                }
            }
            else
            {
                foreach (JsonNode target in json["targets"].list)
                {
                    result.Targets.Add(target.str);
                }
            }

            // Null wall entries are skipped, so WallLevels can be shorter than the JSON array and
            // positions may shift.
            foreach (JsonNode wall in json["wall_levels"].list)
            {
                if (wall.type == JsonNode.Type.NULL)
                    continue;
                result.WallLevels.Add(wall.i);
            }

            // BattleModifiers is left unset when battle_mods is missing or null.
            if (json.HasFieldValue("battle_mods"))
            {
                result.BattleModifiers = ParseBattleMods(json["battle_mods"]);
            }
            
            return result;
        }

        private BattleModifiers ParseBattleMods(JsonNode json)
        {
            return new BattleModifiers()
            {
                CooldownXPMod = json["battle_xp_cooldown_mod"].f
            };
        }

        private KingdomBattleResult ParseKingdomBattleResult(JsonNode json)
        {
            KingdomBattleResult kingdomResult = new KingdomBattleResult();
            kingdomResult.UserId = json["user_id"].str;
            kingdomResult.Viewed = json["viewed"].b;
            kingdomResult._winStatus = (BattleOutcome)json["win_status"].i;
            kingdomResult.PlayerLevel = json["player_level"].i;
            kingdomResult.StreakLost = json["streak_lost"].b;
            kingdomResult.StreakIncreased = json["streak_increased"].b;
            kingdomResult.BattleRatingDelta = json["battle_rating_delta"].i;
            foreach (string commanderId in json["commander_results"].keys)
            {
                // JSON object keys are strings, so each is parsed to int. A non-numeric key throws
                // FormatException. Two keys that parse to the same number, such as "1" and "01",
                // make Add throw.
                kingdomResult.CommanderResults.Add(int.Parse(commanderId), ParseCommanderBattleResult(json["commander_results"][commanderId]));
            }
            return kingdomResult;
        }

        private CommanderBattleResult ParseCommanderBattleResult(JsonNode json)
        {
            CommanderBattleResult commanderResult = new CommanderBattleResult();
            commanderResult.ExpGained = json["exp_gained"].i;
            commanderResult.CommanderLevel = json["commander_level"].i;
            foreach (JsonNode unitResult in json["unit_results"].list)
            {
                if (unitResult.type == JsonNode.Type.NULL)
                    continue;

                commanderResult.Slots.Add(ParseUnitResult(unitResult));
            }
            return commanderResult;
        }

        private UnitBattleResult ParseUnitResult(JsonNode json)
        {
            float injured = json["injured"].f;
            float survived = json["survived"].f;
            int unitId = json["unit_id"].i;
            return new UnitBattleResult(unitId, injured, survived);
        }

        /// <summary>
        /// Groups log items first by battle id and then by round number. Rounds keep first-seen
        /// order and are found by a linear search. For example, items (1,1), (1,2), (1,1) give
        /// battle 1 two rounds, [1, 2], and round 1 holds two items.
        /// </summary>
        private BattleLog ParseBattleLog(JsonNode json)
        {
            BattleLog battleLog = new BattleLog();
            
            ArrayList battles = json.list;

            foreach (JsonNode battleLogItem in battles)
            {
                if (battleLogItem.type == JsonNode.Type.NULL)
                    continue;

                BattleLogItem item = ParseBattleLogItem(battleLogItem);

                if(!battleLog.Battles.ContainsKey(item.BattleId))
                {
                    battleLog.Battles.Add(item.BattleId, new List<BattleRound>());
                }

                List<BattleRound> rounds = battleLog.Battles[item.BattleId];
                BattleRound round = null;

                foreach (BattleRound r in rounds)
                {
                    if (item.Round == r.RoundNumber)
                    {
                        round = r;
                        break;
                    }
                }

                if (round == null)
                {
                    round = new BattleRound(item.Round);
                    rounds.Add(round);
                }

                round.LogItems.Add(item);
            }

            return battleLog;
        }

        /// <summary>
        /// Each log item is a positional array of at least twelve values, read by fixed index. A
        /// shorter array throws when indexed.
        /// </summary>
        private BattleLogItem ParseBattleLogItem(JsonNode json)
        {
            BattleLogItem log = new BattleLogItem();
            ArrayList list = json.list;
            log.BattleId = ((JsonNode)list[0]).i;
            log.Round = ((JsonNode)list[1]).i;
            log.IsAttacker = ((JsonNode)list[2]).b;
            log.AttackingUnit = ((JsonNode)list[3]).i;
            log.AttackingAmount = ((JsonNode)list[4]).i;
            log.DefendingUnit = ((JsonNode)list[5]).i;
            log.DefendingAmount = ((JsonNode)list[6]).i;
            log.InjuriesApplied = (int)Math.Round(((JsonNode)list[7]).f, MidpointRounding.AwayFromZero);      //[7] arrives as a float such as 3.99999, so it is rounded before the int cast
            log.TotalAttack = ((JsonNode)list[8]).i;
            log.TotalHp = ((JsonNode)list[9]).i;
            // The two buffs are cast straight to int, which truncates toward zero, so 2.9 becomes
            // 2. InjuriesApplied above rounds instead.
            log.AttackBuff = (int)((JsonNode)list[10]).f;
            log.HpBuff = (int)((JsonNode)list[11]).f;
            return log;
        }
    }
}
