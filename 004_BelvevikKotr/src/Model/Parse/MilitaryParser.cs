/*
 * Builds the Military model from the "military" JSON: commanders with their kill streaks and
 * insurance flags, the sorted troop pool, the commander roster, defenses, walls per district,
 * equipment per unit and insurance costs. Insured commander IDs are collected before the commander
 * loop because each commander is checked against that list as it is parsed. Timestamps use the
 * DateTimeFactory inherited from BaseModelParser, and deployment data and tiles are handed to
 * DeploymentDataParser and TileListParser.
 */
using System;
using System.Collections.Generic;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
	public class MilitaryParser : BaseModelParser
	{
		public override string Key
		{
			get
			{
				return "military";
			}
		}

		public MilitaryParser(IDateTimeFactory dtf) : base(dtf)
		{
		}

		public override GSModel Parse(JsonNode inputJson)
		{
			var military = new Military();
			var commandersJson = inputJson.GetField("commanders").list;
			var killStreaksJson = inputJson.GetField("kill_streaks");
			var commanderStreaksJson = killStreaksJson.GetField("commander_streaks");
			var insuredCommanderIds = new List<int>();
			foreach (JsonNode insuredJson in killStreaksJson.GetField("insurance").list)
			{
				if (insuredJson.type == JsonNode.Type.INTEGER)
				{
					insuredCommanderIds.Add(insuredJson.i);
				}
			}
			foreach (JsonNode commanderJson in commandersJson)
			{
				var commander = this.ParseCommander(commanderJson);
				// Streaks are looked up by the commander's ID turned into a string, so commander 7
				// reads commander_streaks["7"]; only string entries are kept.
				foreach (JsonNode streakJson in commanderStreaksJson.GetField(string.Concat(commander.Id)).list)
				{
					if (streakJson.type == JsonNode.Type.STRING)
					{
						commander.KillStreak.Add(streakJson.str);
					}
				}
				if (insuredCommanderIds.Contains(commander.Id))
				{
					commander.IsKillStreakInsured = true;
				}
				// A defending commander goes into both DefensiveCommanders and Commanders, so the
				// two lists hold the same object.
				if (commander.State == CommanderState.DEFENDING)
				{
					military.DefensiveCommanders.Add(commander);
				}
				military.Commanders.Add(commander);
			}
			var troopPoolJson = inputJson.GetField("troop_pool");
			foreach (string unitId in troopPoolJson.keys)
			{
				var unitJson = troopPoolJson.GetField(unitId);
				// Troop pool keys are unit IDs parsed to int, and the list is then sorted with
				// UnitComparer, so its order does not follow the JSON.
				military.TroopPool.Add(new UnitInfo(int.Parse(unitId), (int)unitJson.GetField("count").n, unitJson.GetField("unlocked").b));
			}
			military.TroopPool.Sort(new UnitComparer());
			var rosterJson = inputJson.GetField("commander_roster").list;
			// Roster slots record their index in the JSON array, so the third entry gets position
			// 2; ParseDefenses numbers its roster the same way.
			int position = 0;
			foreach (JsonNode rosterSlotJson in rosterJson)
			{
				military.CommanderRoster.Add(new CommanderRosterSlot(rosterSlotJson.i, position));
				position++;
			}
			military.Defenses = this.ParseDefenses(inputJson.GetField("defences"));
			var wallsJson = inputJson.GetField("walls");
			foreach (string districtName in wallsJson.keys)
			{
				military.Walls[districtName] = this.ParseWallState(wallsJson.GetField(districtName));
			}
			var equipmentJson = inputJson.GetField("equipment");
			foreach (string unitId in equipmentJson.keys)
			{
				var unitEquipmentJson = equipmentJson.GetField(unitId);
				// Each unit's equipment list becomes an int array of the same length and order,
				// keyed by the unit ID string.
				int[] equipmentIds = new int[unitEquipmentJson.list.Count];
				for (int i = 0; i < unitEquipmentJson.list.Count; i++)
				{
					equipmentIds[i] = ((JsonNode)unitEquipmentJson.list[i]).i;
				}
				military.Equipment[unitId] = equipmentIds;
			}
			var insuranceCostsJson = killStreaksJson.GetField("insurance_costs");
			foreach (string commanderId in insuranceCostsJson.keys)
			{
				// Insurance costs are keyed by commander ID parsed to int, unlike the string-keyed
				// streak lookup above.
				military.KillStreakInsuranceCost.Add(int.Parse(commanderId), insuranceCostsJson.GetField(commanderId).i);
			}
			return military;
		}

		private Commander ParseCommander(JsonNode node)
		{
			var commander = new Commander();
			commander.Id = node.GetField("id").i;
			commander.Exp = node.GetField("exp").i;
			commander.Army = this.ParseArmy(node.GetField("army"));
			commander.State = (CommanderState)node.GetField("state").i;
			var deploymentJson = node.GetField("deployment_data");
			if (deploymentJson.type != JsonNode.Type.NULL)
			{
				commander.DeploymentData = new DeploymentDataParser().Parse(deploymentJson);
			}
			commander.IsInjured = node.GetField("is_injured").b;
			commander.IsHealing = node.GetField("is_healing").b;
			// Heal start and finish are read only while the commander is healing; otherwise both
			// are DateTime.MinValue as a not-healing marker.
			if (commander.IsHealing)
			{
				commander.HealTimeStartServer = DateTimeFactory.Parse(node.GetField("heal_start_time").str);
				commander.HealTimeFinishServer = DateTimeFactory.Parse(node.GetField("heal_finish_time").str);
			}
			else
			{
				commander.HealTimeStartServer = DateTime.MinValue;
				commander.HealTimeFinishServer = DateTime.MinValue;
			}
			commander.HealingCost = this.ParseCommanderHealingCost(node.GetField("healing_costs"));
			commander.LevelupCost = this.ParseCommanderLevelupCost(node.GetField("level_up_cost"));
			// Tile info is optional and is parsed by a new TileListParser that shares this
			// parser's date factory.
			if (node.HasField("tile_info"))
			{
				commander.ConquerableTile = new TileListParser(DateTimeFactory).ParseConquerableTileData(node["tile_info"]);
			}
			return commander;
		}

		private CommanderLevelupCost ParseCommanderLevelupCost(JsonNode json)
		{
			return new CommanderLevelupCost
			{
				Cost = json["gold_cost"].i,
				IsThresholdMet = json["can_buy"].b,
				ExpToNextLevel = json["next_level_xp"].i
			};
		}

		private CommanderHealingCost ParseCommanderHealingCost(JsonNode node)
		{
			return new CommanderHealingCost
			{
				FoodCost = node.GetField("food_cost").i,
				WoodCost = node.GetField("wood_cost").i,
				SilverCost = node.GetField("silver_cost").i,
				OreCost = node.GetField("ore_cost").i,
				Time = node.GetField("time").l
			};
		}

		private Defenses ParseDefenses(JsonNode json)
		{
			var defenses = new Defenses();
			var rosterJson = json.GetField("commander_roster").list;
			int position = 0;
			foreach (JsonNode rosterSlotJson in rosterJson)
			{
				defenses.CommanderRoster.Add(new CommanderRosterSlot(rosterSlotJson.i, position));
				position++;
			}
			return defenses;
		}

		private Army ParseArmy(JsonNode json)
		{
			var army = new Army();
			army.Name = json.GetField("name").str;
			var troopsJson = json.GetField("troops").list;
			foreach (JsonNode troopJson in troopsJson)
			{
				// Null troop entries are dropped, so TroopSlots may be shorter than the JSON list.
				if (troopJson.type != JsonNode.Type.NULL)
				{
					army.TroopSlots.Add(this.ParseUnitSlot(troopJson));
				}
			}
			// Only positive slot counts add to TotalTroops: counts of 5, 0, -1 and 3 give 8.
			int totalTroops = 0;
			foreach (var unitSlot in army.TroopSlots)
			{
				if (unitSlot.Count > 0)
				{
					totalTroops += unitSlot.Count;
				}
			}
			army.TotalTroops = totalTroops;
			return army;
		}

		private UnitSlot ParseUnitSlot(JsonNode json)
		{
			var unitSlot = new UnitSlot(json.GetField("unit_id").i, json.GetField("count").i, json.GetField("injured_count").f);
			return unitSlot;
		}

		private WallState ParseWallState(JsonNode json)
		{
			return new WallState
			{
				Online = json.GetField("online").b,
				Level = json.GetField("level").i,
				TroopCount = json.GetField("troop_count").i
			};
		}
	}
}
