/*
 * Groups the items of one dynamic chest entry; the given list is kept as is, not copied.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class ItemChoice
	{
		public ItemChoice(List<ChestItem> items)
		{
			AvailableItems = items;
		}

		public List<ChestItem> AvailableItems { get; private set; }
	}
}
