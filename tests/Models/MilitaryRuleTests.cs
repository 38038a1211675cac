using System.Collections.Generic;
using System.Text.Json.Nodes;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using StandIn.Servers;
using Xunit;
using Client = Belvevik.Tests.Requests.Client;

namespace Belvevik.Tests.Models
{
    // What the client works out for the military jobs (squad capacity, unit stats) from the static model.
    public class MilitaryRuleTests
    {
        [Fact]
        public void ASquadFillsItsLevelsArmyPointsByEachUnitsPointsTimesItsCount()
        {
            using (new StandIn((path, answer) =>
            {
                if (path == "/game/static_model") answer["static_model"]["race_specs"]["TRINITY"]["military"]["unit_specs"][1]["army_points"] = 2;
                return answer;
            }))
            {
                // Commander 1 leads 20 of unit 1 (1 point) and 10 of unit 2 (2 points); level 2 holds 100 points.
                CommanderService commanders = Client.Service<CommanderService>();
                CommanderData first = commanders.GetCommander(1);

                Assert.Equal(40, commanders.CalcArmyPointsUsed(first.Commander.Army.TroopSlots));
                Assert.Equal((40, 100), (first.CommanderStats.ArmyPointsUsed, first.Level.ArmyPoints));
                Assert.Equal(new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 }, first.GetUnlockedLevels());
                Assert.Equal(3, commanders.GetRequiredLevelToCommandTroop(4).Id);
            }
        }

        [Fact]
        public void AnArmysStrengthAgainstEachKindIsItsUnitsStrengthsWeightedByArmyPointsRoundedUp()
        {
            using (new StandIn())
            {
                // 2 of unit 4 (5 points, strong 2/2/2/1) and 5 of unit 5 (2 points, 0/0/0/3): half the points each.
                List<UnitSlot> army = new List<UnitSlot> { new UnitSlot(4, 2, 0), new UnitSlot(5, 5, 0), new UnitSlot(0, 9, 0) };

                Assert.Equal(new[] { 1, 1, 1, 2 }, Client.Service<MilitaryService>().GetStrongVsStats(army).stats);
            }
        }

        [Fact]
        public void AUnitsEquipmentAddsBonusesBesideItsBaseStats()
        {
            using (new StandIn())
            {
                // Unit 1: attack 10, hit points 30; equipment 101 gives +2 attack; 0 is an empty slot.
                UnitStats stats = Client.Service<MilitaryService>().GetUnitStatsWithEquipment(1, new List<int> { 101, 0 });

                Assert.Equal((10, 2, 30, 0), (stats.Attack, stats.AttackBonus, stats.Armour, stats.ArmourBonus));
            }
        }

        [Fact]
        public void ALockedCommanderCannotAttack()
        {
            using (new StandIn())
            {
                // A new player owns commander 1 only: commander 2 is locked, with no commander record.
                CommanderData locked = Client.Service<CommanderService>().GetCommander(2);

                Assert.True(locked.IsLocked);
                Assert.False(locked.CanAttack);
            }
        }

        [Fact]
        public void AHealThatHasJustStartedIsBarelyComplete()
        {
            using (StandIn standIn = new StandIn())
            {
                // Commander 1's 4 injured spearmen started healing now, for 40 seconds; the HUD reports a commander healed at 1.
                lock (standIn.World.Lock)
                {
                    JsonObject c = standIn.Me.Commander(1);
                    c["army"]["troops"][0]["injured_count"] = 4;
                    c["is_healing"] = true;
                    c["heal_start_time"] = J.Ts(standIn.World.Now);
                    c["heal_finish_time"] = J.Ts(standIn.World.Now.AddSeconds(40));
                }
                standIn.Sync();
                Commander commander = Client.Service<CommanderService>().GetCommander(1).Commander;

                Assert.True(commander.IsHealing);
                Assert.InRange(commander.HealingCompletion, 0f, 0.5f);
            }
        }
    }
}
