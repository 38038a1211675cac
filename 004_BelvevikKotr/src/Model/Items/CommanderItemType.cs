/*
 * Describes a commander item type: the slot it fits and its hand count, where a value of 2 makes
 * CommanderItemInfo mark the item two-handed.
 */
namespace Belvevik.Kotr.Model.Items
{
	public class CommanderItemType
	{
		public CommanderItemType()
		{
		}

		public SlotType SlotType { get; internal set; }
		public int Hands { get; internal set; }

		internal int Id { set; get; }

		internal string Name { set; get; }
	}
}
