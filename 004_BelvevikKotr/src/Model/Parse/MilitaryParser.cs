using System;
using System.Collections.Generic;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
	/// <summary>
	/// Builds the Military model: commanders, troop pool, rosters, walls, equipment and kill-streak
	/// insurance.
	/// </summary>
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
			var list = inputJson.GetField("commanders").list;
			var jsonNode = inputJson.GetField("kill_streaks");
			var jsonNode2 = jsonNode.GetField("commander_streaks");
			var list2 = new List<int>();
			// Insured commander ids; non-integer entries are ignored.
			foreach (JsonNode jsonNode3 in jsonNode.GetField("insurance").list)
			{
				if (jsonNode3.type == JsonNode.Type.INTEGER)
				{
					list2.Add(jsonNode3.i);
				}
			}
			foreach (JsonNode jsonNode4 in list)
			{
				var commander = this.ParseCommander(jsonNode4);
				// Streaks are keyed by the commander id as a string; each commander must have an
				// entry there.
				foreach (JsonNode jsonNode5 in jsonNode2.GetField(string.Concat(commander.Id)).list)
				{
					if (jsonNode5.type == JsonNode.Type.STRING)
					{
						commander.KillStreak.Add(jsonNode5.str);
					}
				}
				if (list2.Contains(commander.Id))
				{
					commander.IsKillStreakInsured = true;
				}
				// Defending commanders go in both DefensiveCommanders and Commanders.
				if (commander.State == CommanderState.DEFENDING)
				{
					military.DefensiveCommanders.Add(commander);
				}
				military.Commanders.Add(commander);
			}
			var jsonNode6 = inputJson.GetField("troop_pool");
			foreach (string text in jsonNode6.keys)
			{
				var jsonNode7 = jsonNode6.GetField(text);
				// Troop pool keys are unit ids as strings and must parse as integers.
				military.TroopPool.Add(new UnitInfo(int.Parse(text), (int)jsonNode7.GetField("count").n, jsonNode7.GetField("unlocked").b));
			}
			// Sorting after parsing makes the pool order independent of JSON key order.
			military.TroopPool.Sort(new UnitComparer());
			var list3 = inputJson.GetField("commander_roster").list;
			int num = 0;
			foreach (JsonNode jsonNode8 in list3)
			{
				// A roster slot's position is its index in the server list.
				military.CommanderRoster.Add(new CommanderRosterSlot(jsonNode8.i, num));
				num++;
			}
			// The key is spelled "defences" in the reply.
			military.Defenses = this.ParseDefenses(inputJson.GetField("defences"));
			var jsonNode9 = inputJson.GetField("walls");
			foreach (string text2 in jsonNode9.keys)
			{
				military.Walls[text2] = this.ParseWallState(jsonNode9.GetField(text2));
			}
			var jsonNode10 = inputJson.GetField("equipment");
			foreach (string text4 in jsonNode10.keys)
			{
				var jsonNode11 = jsonNode10.GetField(text4);
				int[] array = new int[jsonNode11.list.Count];
				for (int i = 0; i < jsonNode11.list.Count; i++)
				{
					array[i] = ((JsonNode)jsonNode11.list[i]).i;
				}
				military.Equipment[text4] = array;
			}
			var jsonNode12 = jsonNode.GetField("insurance_costs");
			foreach (string text5 in jsonNode12.keys)
			{
				// Add throws if two keys parse to the same integer, e.g. "1" and "01".
				military.KillStreakInsuranceCost.Add(int.Parse(text5), jsonNode12.GetField(text5).i);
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
			var jsonNode = node.GetField("deployment_data");
			if (jsonNode.type != JsonNode.Type.NULL)
			{
				commander.DeploymentData = new DeploymentDataParser().Parse(jsonNode);
			}
			commander.IsInjured = node.GetField("is_injured").b;
			commander.IsHealing = node.GetField("is_healing").b;
			// Heal times are read only while healing; otherwise both are DateTime.MinValue.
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
			var list = json.GetField("commander_roster").list;
			int num = 0;
			foreach (JsonNode jsonNode in list)
			{
				defenses.CommanderRoster.Add(new CommanderRosterSlot(jsonNode.i, num));
				num++;
			}
			return defenses;
		}

		/// <summary>
		/// TotalTroops ignores null slots and any slot with a count of zero or less.
		/// </summary>
		private Army ParseArmy(JsonNode json)
		{
			var army = new Army();
			army.Name = json.GetField("name").str;
			var list = json.GetField("troops").list;
			foreach (JsonNode jsonNode in list)
			{
				if (jsonNode.type != JsonNode.Type.NULL)
				{
					army.TroopSlots.Add(this.ParseUnitSlot(jsonNode));
				}
			}
			int num = 0;
			foreach (var unitSlot in army.TroopSlots)
			{
				if (unitSlot.Count > 0)
				{
					num += unitSlot.Count;
				}
			}
			army.TotalTroops = num;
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
