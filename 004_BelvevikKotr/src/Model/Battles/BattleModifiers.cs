/*
 * Carries the cooldown XP multiplier. BattleReport uses 1 when a battle has no modifiers.
 */
namespace Belvevik.Kotr.Model.Battles {
    public class BattleModifiers {
        public BattleModifiers() {
        }

        public float CooldownXPMod { get; internal set; }
    }
}
