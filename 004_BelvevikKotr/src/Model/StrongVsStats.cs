using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// An army's strength against infantry, ranged, cavalry and monsters, in that order, with the
    /// change a planned army would make to each.
    /// </summary>
    [Serializable]
    public class StrongVsStats
    {
        public StrongVsStats()
        {
            stats = new int[4];
            deltas = new int[4];
        }

        public int[] stats;

        public int[] deltas;

        public static StrongVsStats FromUnitSpec(UnitSpec spec)
        {
            var result = new StrongVsStats();
            result.stats[0] = spec.InfantryStrength;
            result.stats[1] = spec.RangedStrength;
            result.stats[2] = spec.CavalryStrength;
            result.stats[3] = spec.MonsterStrength;
            return result;
        }
    }
}
