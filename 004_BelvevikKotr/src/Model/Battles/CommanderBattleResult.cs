/*
 * One commander's outcome in a battle: unit slot results, level, XP gained and streak flags.
 * BattleReport sums the slots and copies the rest into a BattleCommander.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Battles {
    public class CommanderBattleResult {
        public CommanderBattleResult() {
            Slots = new List<UnitBattleResult>();
        }

        public List<UnitBattleResult> Slots { get; private set; }

        public bool StreakGained { get; internal set; }

        public bool StreakLost { get; internal set; }
        public int CommanderLevel { get; internal set; }
        public int ExpGained { get; internal set; }
    }
}
