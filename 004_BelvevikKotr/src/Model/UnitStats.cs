using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Battle stats of a unit type, or of a number of units of one type.
    /// </summary>
    [Serializable]
    public class UnitStats : AttackStats
    {
        public UnitStats()
        {
        }

        /// <summary>
        /// A copy of the given stats with the equipment's modifiers as bonuses on top.
        /// </summary>
        public static UnitStats CreateUnitStatsWithBonuses(UnitStats baseStats, Equipment equipment)
        {
            var stats = new UnitStats();
            stats.Attack = baseStats.Attack;
            stats.Armour = baseStats.Armour;
            stats.RoundedTravelSpeed = baseStats.RoundedTravelSpeed;
            stats.Carry = baseStats.Carry;
            stats.Size = baseStats.Size;
            stats.AttackBonus = baseStats.AttackBonus + equipment.AttackMod;
            stats.ArmourBonus = baseStats.ArmourBonus + equipment.ArmourMod;
            stats.CarryBonus = baseStats.CarryBonus + equipment.CarryMod;
            stats.SpeedBonus = baseStats.SpeedBonus + equipment.SpeedMod;
            return stats;
        }
    }
}
