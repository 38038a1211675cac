/*
 * One unit type's result. Injured rounds down and survived rounds up, so 2.6 injured and 7.2
 * survived are stored as 2 and 8, with a Total of 10.
 */
using System;

namespace Belvevik.Kotr.Model.Battles {
    public class UnitBattleResult {
        public UnitBattleResult(int unitId, float injured, float survived) {
            Injured = (int)Math.Floor(injured);
            Survived = (int)Math.Ceiling(survived);
            UnitId = unitId;
        }

        public int UnitId { get; protected set; }
        public int Injured { get; protected set; }
        public int Survived { get; protected set; }
        public int Total { get { return Injured + Survived; } }
    }
}
