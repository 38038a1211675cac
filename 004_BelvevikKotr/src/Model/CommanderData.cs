using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Context;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Client-side view of one commander, combining its spec, live server state, level and derived
	/// army stats. IsLocked is true when no Commander record exists.
	/// </summary>
	public class CommanderData
	{
		private float _healSpeedupRate;
		private float _silverHealSpeedupRate;

		/// <summary>
		/// Rebinding constructor, should never be called outside the Commander Info Service. Throws ArgumentNullException
		/// </summary>
		internal CommanderData(RaceSpec raceSpec, SpeedupConfig speedupConfig, CommanderSpec spec, Commander commander, CommanderRosterSlot rosterSlot, Dictionary<string, int[]> equipmentIds, List<BuffInfo> currentBuffs)
		{
			// Only spec is checked here; raceSpec and speedupConfig are dereferenced below, so a
			// null for either fails with NullReferenceException instead.
			if (spec == null)
			{
				throw new ArgumentNullException("Cannot create commander data with null spec");
			}
			Spec = spec;
			this.Commander = commander;
			RosterSlot = rosterSlot;
			this.RaceSpec = raceSpec;
			this.Equipment = equipmentIds;
			_healSpeedupRate = speedupConfig.HealingCost;
			_silverHealSpeedupRate = speedupConfig.SilverHealCost;
			// Must run after RaceSpec is assigned, since GetUnlockedLevels reads
			// RaceSpec.CommanderLevels.
			SlotUnlockLevels = GetUnlockedLevels();

			// A locked commander has no exp, so its level comes from the spec's initial level id
			// and the next id after it.
			if (commander == null)
			{
				Level = this.RaceSpec.CommanderLevels.GetLevelById(Spec.InitialLevel);
				NextLevel = this.RaceSpec.CommanderLevels.GetLevelById(Spec.InitialLevel + 1);
			}
			else
			{
				Level = this.RaceSpec.CommanderLevels.GetLevelForExp(commander.Exp);
				NextLevel = this.RaceSpec.CommanderLevels.GetNextLevelForExp(commander.Exp);
			}

			// Stats are only calculated with a non-null army and troop slots; otherwise
			// CommanderStats and UnitStats stay null.
			if (this.Commander != null && commander.Army != null && this.Commander.Army.TroopSlots != null)
			{
				CalculateStats(this.Commander.Army.TroopSlots);

				KillStreakIds = commander.KillStreak;
			}
			else
			{
				KillStreakIds = new HashSet<string>();
			}

			// The loop runs from the highest threshold down, so KillStreakNextBuffCount ends up as
			// the distance to the lowest threshold not yet reached. For thresholds 5, 10, 20 and a
			// streak of 7: next count is 3 and title index is 0.
			if (this.Commander != null)
			{
				// Find the most recent kill streak buff
				foreach (BuffInfo b in currentBuffs)
				{
					if (b.Type == BuffTypes.KILL_STREAK)
					{
						CurrentKillStreakBuff = b;
						// there should only be one kill streak buff, either the one that in progress or the one starting
						break;
					}
				}

				// Calculate kill streak values
				List<int> titleKillsRequirements = ServerConfig.StaticModel.MilitaryConfig.KillStreaks;
				// -1 means no title threshold has been reached.
				KillStreakTitleIndex = -1;
				for (int i = titleKillsRequirements.Count - 1; i >= 0; i--)
				{
					// find the next buff count if you don't already have it
					if (KillStreakIds.Count < titleKillsRequirements[i])
					{
						KillStreakNextBuffCount = titleKillsRequirements[i] - KillStreakIds.Count;
					}
					// get the largest title buff this user qualifies for 
					if (KillStreakIds.Count >= titleKillsRequirements[i] && KillStreakTitleIndex < i)
					{
						KillStreakTitleIndex = i;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the district currently in battle.
		/// </summary>
		/// <value>The name of the defending district.</value>
		public string DefendingDistrict
		{
			get;
			internal set;
		}

		public Commander Commander
		{
			get;
			private set;
		}

		public CommanderSpec Spec
		{
			get;
			private set;
		}

		public int Id
		{
			get { return Spec.Id; }
		}

		public bool IsLocked
		{
			get { return this.Commander == null; }
		}

		public CommanderLevel Level
		{
			get;
			private set;
		}

		public CommanderLevel NextLevel
		{
			get;
			private set;
		}

		public int KillStreak
		{
			get { return KillStreakIds.Count; }
		}

		private HashSet<string> KillStreakIds
		{
			get;
			set;
		}

		public int KillStreakTitleIndex
		{
			get;
			private set;
		}

		public int KillStreakNextBuffCount
		{
			get;
			private set;
		}

		/// <summary>
		/// Returns the current kill streak buff, or null if none exists.
		/// </summary>
		/// <value>The kill streak buff.</value>
		public BuffInfo CurrentKillStreakBuff
		{
			get;
			private set;
		}

		public bool CanAttack
		{
			get
			{
				return Commander != null && (Commander.State == CommanderState.IDLE || Commander.State == CommanderState.DEFENDING) &&
					!Commander.IsOutOfAction && !Commander.IsInjured && !Commander.IsHealing && Commander.Army != null && Commander.Army.TotalTroops > 0;
			}
		}

		public CommanderRosterSlot RosterSlot
		{
			get;
			private set;
		}

		public bool IsRostered
		{
			get { return RosterSlot != null; }
		}

		private RaceSpec RaceSpec
		{
			get;
			set;
		}

		private List<int> SlotUnlockLevels
		{
			get;
			set;
		}

		/// <summary>
		/// The loot tier of the region contiaining the commander's conqueredTile.
		/// Set when a commander tile data is instantiated
		/// </summary>
		/// <value>The loot tier.</value>
		public int LootTier
		{
			get;
			internal set;
		}

		public CommanderStats CommanderStats
		{
			get;
			private set;
		}

		public ConquerableTileData ConqueredTile
		{
			get;
			internal set;
		}

		/// <summary>
		/// Assumes the conquered tile carries a ResourceTileDescriptor.
		/// </summary>
		public int ResourcesCollected
		{
			get
			{
				if (Commander != null && ConqueredTile != null)
				{
					return ConqueredTile.GetConquerableTileDescriptor<ResourceTileDescriptor>().CollectedAmount;
				}

				return 0;
			}
		}

		public MapPoint Location
		{
			get
			{
				if (Commander != null)
				{
					// Only gathering or holding commanders have a location. target_id is expected
					// as "x:y", and a missing key or non-numeric part throws.
					if (Commander.State == CommanderState.GATHERING || Commander.State == CommanderState.HOLDING)
					{
						string target = Commander.DeploymentData.TargetData["target_id"];
						string[] targetCoords = target.Split(':');
						return new MapPoint(int.Parse(targetCoords[0]), int.Parse(targetCoords[1]));
					}
				}

				return null;
			}
		}

		public List<Belvevik.Kotr.Model.Items.ItemInfo> CommanderEquipment
		{
			get;
			set;
		}

		/// <summary>
		/// Returns the first buff of the first item's set only when items of that set add up to
		/// exactly 6 points. A two-handed item counts 2 and any other item counts 1. Any other
		/// total returns null.
		/// </summary>
		public BuffInfo GetSetBuff()
		{
			if (CommanderEquipment == null || CommanderEquipment.Count == 0 ||
				CommanderEquipment[0] == null || CommanderEquipment[0].CommanderItemInfo == null)
			{
				return null;
			}

			//If a 6 piece set from any combination of 1 and 2 handed items then return the second set buff
			int sum = 0;
			Belvevik.Kotr.Model.Items.ItemSet set = CommanderEquipment[0].CommanderItemInfo.Set;
			foreach (Belvevik.Kotr.Model.Items.ItemInfo item in CommanderEquipment)
			{
				// Later items are read without a null CommanderItemInfo check; only the first item
				// is checked for it.
				if (item != null && item.CommanderItemInfo.Set == set)
				{
					if (item.CommanderItemInfo.IsTwoHanded)
					{
						sum += 2;
					}
					else
					{
						sum += 1;
					}
				}
			}
			if (sum == 6)
			{
				return CommanderEquipment[0].CommanderItemInfo.Set.Buffs[0];
			}

			return null;
		}

		/// <summary>
		/// This function should be used for all commander movement, given pathlength and world state
		/// Not valid for recalling a commander
		/// </summary>
		/// <returns>The time in miliseconds to travel a path with the given modifiers.</returns>
		/// <param name="pathLength">Path length in meters</param>
		/// <param name="battleType">Battle type</param>
		/// <param name="conquerableTileType">Conquerable tile type</param>
		public long TravelTimeMiliseconds(int pathLength, BType battleType, ConquerableType conquerableTileType)
		{
			// Result in ms = pathLength / (ActualTravelSpeed * speedMod * 0.01 * TravelMetric) *
			// 1000. With path 500, speed 100, no buff (speedMod 1) and metric 5: 500 / 5 * 1000 =
			// 100000.
			BuffService buffService = KotrContext.Instance.ServerContext.Api.Services.GetService<BuffService>();
			
			List<BuffSituations> situations = buffService.GetBattleBuffSituations(battleType, conquerableTileType);
			// A speed buff of 0.25 gives speedMod 1.25, which divides the time by 1.25.
			float speedMod = 1 + (float)buffService.GetSpeedBuff(Id, situations);
			
			// A travel speed of 0 makes the divisor 0, which gives an infinite float before the
			// cast to long.
			return (long)((pathLength / (float)(CommanderStats.ActualTravelSpeed * speedMod * 0.01f * ServerConfig.StaticModel.Config.TravelMetric) * 1000f));
		}


		public float CarryCapacityProgress
		{
			get
			{
				if (Commander != null && Commander.State == CommanderState.GATHERING && CommanderStats.TotalCarry > 0)
				{
					return ResourcesCollected / (float)(CommanderStats.TotalCarry);
				}

				return 0f;
			}
		}

		public List<UnitStats> UnitStats
		{
			get;
			private set;
		}

		public List<CommanderLevel> GetCommanderLevels()
		{
			return this.RaceSpec.CommanderLevels.Levels;
		}

		/// <summary>
		/// Counts commander roster slots as a function of commander level.
		/// ie: what level you need to be so that you gain access to a new troop slot.
		/// </summary>
		/// <returns>A list of ints with each slot's unlock as an array index</returns>
		public List<int> GetUnlockedLevels()
		{
			if (this.SlotUnlockLevels == null)
			{
				SlotUnlockLevels = new List<int>(RaceSpec.CommanderLevels.Levels.Count);

				List<CommanderLevel> commanderLevels = RaceSpec.CommanderLevels.Levels;
				int maxTroopSlots = commanderLevels[0].Slots;
				SlotUnlockLevels.Add(commanderLevels[0].Id);

				for (int i = 1; i < commanderLevels.Count; ++i)
				{
					if (maxTroopSlots != commanderLevels[i].Slots)
					{
						SlotUnlockLevels.Add(commanderLevels[i].Id);
						maxTroopSlots = commanderLevels[i].Slots;
					}
				}
			}

			return SlotUnlockLevels;
		}

		public Battle PendingBattle
		{
			get;
			internal set;
		}

		public int HealSpeedUpCost
		{
			get
			{
				// Speedup cost is model in seconds
				if (Commander != null)
				{
					// HealingTimeLeft is in ms and is rounded to whole seconds, so 2500 ms becomes
					// 2 s (banker's rounding) before costing.
					return Utils.GetSpeedupCost((int)Math.Round(Commander.HealingTimeLeft / 1000f), _healSpeedupRate);
				}

				return 0;
			}
		}

		public int SilverSpeedUpCost
		{
			get
			{
				// Speedup cost is model in seconds
				if (Commander != null)
				{
					return Utils.GetSilverSpeedupCost((int)Math.Round(Commander.HealingTimeLeft / 1000f), _silverHealSpeedupRate);
				}

				return 0;
			}
		}

		public Dictionary<string, int[]> Equipment
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the slot weighted average.
		/// </summary>
		/// <returns>The slot weighted average.</returns>
		/// <param name="unit">Unit slot</param>
		/// <param name="armySize">Army size which is passed in for perforamce</param>
		/// <param name="speedMod">Speed mod for the given row</param>
		private double GetSlotWeightedAverage(UnitSlot unit, double armySize, double speedMod)
		{
			// if the unit empty return 0
			if (unit == null)
			{
				return 0;
			}
			UnitSpec spec = RaceSpec.GetUnitSpec(unit.UnitId);
			if (spec == null)
			{
				return 0;
			}
			double armyPartSize = (spec.ArmyPoints * unit.Count);
			double armyPartWeightedAverage = armyPartSize / (double)armySize;

			double speed = (double)(spec.BattleStats.RoundedTravelSpeed);
			speed += speedMod; // apply speedMod

			double average = speed * armyPartWeightedAverage;
			return average;
		}

		private int[] EquipmentListFromUnitId(string unitId)
		{
			// Unit id "0" marks an empty slot with no equipment. Any other id must have an entry
			// in Equipment or the lookup throws.
			if (unitId.Equals("0"))
			{
				return new int[0];
			}
			return Equipment[unitId];
		}

		private int[] EquipmentListFromSlot(UnitSlot unitSlot)
		{
			return EquipmentListFromUnitId("" + unitSlot.UnitId);
		}

		/// <summary>
		/// Rebuilds UnitStats and CommanderStats from scratch, so it can be called repeatedly.
		/// Slots with UnitId 0 or below add nothing to the totals.
		/// </summary>
		private void CalculateStats(List<UnitSlot> slots)
		{
			UnitStats = new List<UnitStats>();
			CommanderStats = new CommanderStats();
			if (this.Commander != null)
			{
				foreach (UnitSlot troopSlot in slots)
				{
					if (troopSlot.UnitId > 0)
					{
						UnitSpec unitSpec = RaceSpec.GetUnitSpec(troopSlot.UnitId);

						CommanderStats.Attack += unitSpec.BattleStats.Attack * troopSlot.Count;
						CommanderStats.Armour += unitSpec.BattleStats.Armour * troopSlot.Count;
						CommanderStats.Carry += unitSpec.BattleStats.Carry * troopSlot.Count;
						CommanderStats.ArmyPointsUsed += unitSpec.ArmyPoints * troopSlot.Count;

						// The first matching bonus applies to base stats plus equipment stats
						// together. With attack 100 and a multiplier of 0.1, it adds 10, truncated
						// to int.
						float roleBonusMultiplier = 0f;
						foreach (TroopBonus bonus in Spec.TroopAttackBonuses)
						{
							if (bonus.UnitId == troopSlot.UnitId)
							{
								roleBonusMultiplier = bonus.Multiplier;
								break;
							}
						}

						int unitAttack = unitSpec.BattleStats.Attack * troopSlot.Count;
						int unitArmour = unitSpec.BattleStats.Armour * troopSlot.Count;
						foreach (int equipId in EquipmentListFromSlot(troopSlot))
						{
							if (equipId != 0)
							{
								Equipment e = RaceSpec.GetEquipmentFromId(equipId);

								int stackedAttack = (e.AttackMod) * troopSlot.Count;
								CommanderStats.AttackBonus += stackedAttack;
								unitAttack += stackedAttack;

								int stackedArmour = e.ArmourMod * troopSlot.Count;
								CommanderStats.ArmourBonus += stackedArmour;
								unitArmour += stackedArmour;

								CommanderStats.CarryBonus += e.CarryMod * troopSlot.Count;
							}
						}
						if (roleBonusMultiplier != 0f)
						{
							CommanderStats.AttackBonus += (int)(unitAttack * roleBonusMultiplier);
							CommanderStats.ArmourBonus += (int)(unitArmour * roleBonusMultiplier);	
						}

						UnitStats.Add(GetUnitStats(unitSpec, troopSlot.Count));
					}
				}

				// The second pass needs the complete ArmyPointsUsed total as the divisor. With
				// zero army points the weighted averages become NaN or infinity.
				double totalAverage = 0;
				double armySize = CommanderStats.ArmyPointsUsed;
				foreach (UnitSlot troopSlot in slots)
				{
					int r = 0;
					foreach (int equipId in EquipmentListFromSlot(troopSlot))
					{
						if (equipId != 0)
						{
							Equipment e = RaceSpec.GetEquipmentFromId(equipId);
							r += e.SpeedMod;
						}
					}
					totalAverage += GetSlotWeightedAverage(troopSlot, armySize, r);
				}

				if (Level != null)
				{
					CommanderStats.ArmyPointsPercentage = (float)(CommanderStats.ArmyPointsUsed) / (float)Level.ArmyPoints;
				}
				else
				{
					LogUtils.LogError("Level was null when recalculating stats");
				}
				// A negative average from speed mods is clamped to 0. The rounded value truncates
				// toward zero.
				CommanderStats.RoundedTravelSpeed = Math.Max(0, (int)totalAverage);
				CommanderStats.ActualTravelSpeed = Math.Max(0, totalAverage);
				CommanderStats.SpeedBonus = 0;
			}
		}

		private UnitStats GetUnitStats(UnitSpec spec, int count)
		{
			UnitStats s = new UnitStats();
			if (spec != null)
			{
				s.Attack = spec.BattleStats.Attack * count;
				s.Armour = spec.BattleStats.Armour * count;
				s.RoundedTravelSpeed = spec.BattleStats.RoundedTravelSpeed;
				s.Carry = spec.BattleStats.Carry * count;
			}
			return s;
		}

		/// <summary>
		/// Determines whether this instance belongs to a player's kill streak.
		/// </summary>
		/// <returns><c>true</c> if the player is in this instance's kill streak; otherwise, <c>false</c>.</returns>
		/// <param name="playerId">Player identifier.</param>
		public bool IsInCurrentStreak(string playerId)
		{
			return KillStreakIds.Contains(playerId);
		}

		/// <summary>
		/// Recalculates the commander's stats.
		/// </summary>
		public void RecalculateCommanderStats(ArmyDescriptor army)
		{
			CalculateStats(army.Slots);
		}
	}
}
