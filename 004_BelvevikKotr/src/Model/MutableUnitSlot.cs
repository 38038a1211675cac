
/*
 * Editable copy of a UnitSlot: the base copy constructor runs first, then Modified and the unlock
 * level are copied, and each overridden property can be set.
 */
namespace Belvevik.Kotr.Model
{
	public class MutableUnitSlot : UnitSlot
	{
		public MutableUnitSlot (UnitSlot slotToCopy) : base (slotToCopy)
		{
			Modified = slotToCopy.Modified;
			UnlockedAtCommanderLevel = slotToCopy.UnlockedAtCommanderLevel;
	    }

		public override int UnitId { get; set; }
		public override int Count { get; set; }
		public override float Injured { get; set; }
		public override bool Modified { get; set; }
		public override int UnlockedAtCommanderLevel { get; set; }

		public override bool Equals (object obj)
		{
			UnitSlot slot = (UnitSlot)obj;

			if (slot == null)
			{
				return false;
			}

			// Equality compares UnitId, Count, State and Injured only; Modified and the unlock
			// level are ignored.
			return UnitId.Equals(slot.UnitId) && Count == slot.Count && State == slot.State && Injured == slot.Injured;
		}
	
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}
    }
}
