/*
 * Holds a commander's items as a list of slots, which is empty on construction.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class CommanderInventory
	{
		public CommanderInventory()
		{
			Slots = new List<ItemInfo>();
		}

		public List<ItemInfo> Slots { get; private set; }
	}
}
