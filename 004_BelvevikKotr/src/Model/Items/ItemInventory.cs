/*
 * Models one inventory of stored items, with a size limit and extension data. Fullness is measured
 * by summing item counts, not by counting entries.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class ItemInventory
	{
		internal ItemInventory()
		{
			this.Items = new List<InventoryItem>();
			AllowedItemTypes = new List<ItemType>();
		}

		public int NumExtensions { get; internal set; }
		public List<ItemType> AllowedItemTypes { get; internal set; }
		public List<InventoryItem> Items { get; internal set; }
		public int InventorySize { get; internal set; }
		public bool ExtensionsAvailable { get; internal set; }
		public int NextExtensionCost { get; internal set; }
		public int NextExtensionAdditionalSlots { get; internal set; }

		/// <summary>
		/// Example: entries with counts 3 and 2 in an inventory of size 10 give a total of 5, so
		/// EmptySlotCount is 5 and IsFull is false.
		/// </summary>
		public int InventoryTotalItemCount
		{
			get
			{
				int itemCounter = 0;
				foreach (InventoryItem item in this.Items)
				{
					itemCounter += item.Count;
				}
				return itemCounter;
			}
		}

		public bool IsFull
		{
			get { return InventorySize == InventoryTotalItemCount; }
		}

		public int EmptySlotCount
		{
			get { return InventorySize - InventoryTotalItemCount; }
		}

		/// <summary>
		/// Returns the first entry that matches spec id, level and type, or null when none does.
		/// </summary>
		public InventoryItem FindItem(int id, int level, ItemType itemType)
		{
			foreach (InventoryItem invItem in this.Items)
			{
				if (invItem.SpecId == id && invItem.Level == level && invItem.ItemType == itemType)
				{
					return invItem;
				}
			}
			return null;
		}
	}
}
