using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// A commander's attack and armour bonus for one unit type, as a multiplier of that unit's
    /// stats (0.1 adds 10%).
    /// </summary>
    [Serializable]
    public class TroopBonus
    {
        public int UnitId { get; internal set; }

        public float Multiplier { get; internal set; }
    }
}
