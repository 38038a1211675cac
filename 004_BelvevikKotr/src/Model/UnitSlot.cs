using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// One troop slot of an army: which unit, how many, and how many of them are injured. A slot
    /// the server sends is open, so UnlockedAtCommanderLevel is -1.
    /// </summary>
    [Serializable]
    public class UnitSlot
    {
        public UnitSlot(int unitId, int count, float injured)
        {
            UnitId = unitId;
            Count = count;
            Injured = injured;
            UnlockedAtCommanderLevel = -1;
        }

        /// <summary>
        /// Also keeps the unit kind, e.g. "RANGED", as battle reports list it.
        /// </summary>
        public UnitSlot(int unitId, int count, float injured, string type)
            : this(unitId, count, injured)
        {
            TroopType = type;
        }

        protected UnitSlot(UnitSlot slotToCopy)
            : this(slotToCopy.UnitId, slotToCopy.Count, slotToCopy.Injured, slotToCopy.TroopType)
        {
        }

        public virtual int UnitId { get; set; }

        public virtual int Count { get; set; }

        public virtual float Injured { get; set; }

        /// <summary>
        /// True when the player has changed the slot and the change is not yet saved.
        /// </summary>
        public virtual bool Modified { get; set; }

        /// <summary>
        /// The commander level that opens this slot, or -1 when it is open.
        /// </summary>
        public virtual int UnlockedAtCommanderLevel { get; set; }

        public string TroopType { get; private set; }

        /// <summary>
        /// OUT_OF_ACTION when every troop of a filled slot is injured, INJURED when some are, else
        /// ACTIVE.
        /// </summary>
        public UnitSlotState State
        {
            get
            {
                if (Count > 0 && Injured >= Count)
                {
                    return UnitSlotState.OUT_OF_ACTION;
                }
                if (Injured > 0)
                {
                    return UnitSlotState.INJURED;
                }
                return UnitSlotState.ACTIVE;
            }
        }

        /// <summary>
        /// Share of the troops that are injured, from 0 to 1; 0 for an empty slot.
        /// </summary>
        public float InjuredPercentage
        {
            get { return Count > 0 ? Injured / Count : 0f; }
        }

        public bool IsOutOfAction
        {
            get { return State == UnitSlotState.OUT_OF_ACTION; }
        }

        /// <summary>
        /// Marks every troop of the slot as healed.
        /// </summary>
        public void SetHealed()
        {
            Injured = 0;
        }

        /// <summary>
        /// Slots are equal when unit, count, injured count and state match.
        /// </summary>
        public override bool Equals(object obj)
        {
            UnitSlot slot = obj as UnitSlot;
            if (slot == null)
            {
                return false;
            }
            return UnitId == slot.UnitId && Count == slot.Count && State == slot.State && Injured == slot.Injured;
        }
    }
}
