/*
 * Serializable pair of a cost and the number of inventory slots it adds.
 */
using System;

namespace Belvevik.Kotr.Model
{
	[Serializable]
	public class InventoryExtension
	{
		public InventoryExtension()
		{
		}
		
		public int Cost { get; internal set; }
		public int AdditionalSlots { get; internal set; }
	}
}
