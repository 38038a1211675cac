using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class LootSlots
	{
		public LootSlots()
		{
			LootSlotList = new List<LootSlot>();
		}

		public List<LootSlot> LootSlotList { get; private set; }
		public int LootTier { get; internal set; }

		/// <summary>
		/// Counts slots from the start up to the first slot that is locked by default and not
		/// rented; later slots are not counted.
		/// </summary>
		public int UsedSlotCount
		{
			get
			{
				int count = 0;
				// A list with a single slot always gives 0.
				if (LootSlotList.Count > 1)
				{
					//go through all slots from start. Count slots as used.
					//until locked by default and not rented - since after that they are locked and remain so
					for (int i = 0; i < LootSlotList.Count; i++)
					{
						//is the slot locked by default and not rented? If so, reached that point - finish
						if (LootSlotList[i].IsLockedByDefault && !LootSlotList[i].IsRented())
						{
							break;
						}

						//otherwise counts as a used slot
						count++;
					}
				}
				return count;
			}
		}
	}
}
