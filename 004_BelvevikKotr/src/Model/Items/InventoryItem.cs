/*
 * A stored item with a stack count, which ItemInventory sums to measure fullness.
 */
namespace Belvevik.Kotr.Model.Items
{
	public class InventoryItem : StoredItem
	{
		public InventoryItem()
		{
		}

		public int Count { get; internal set; }
	}
}
