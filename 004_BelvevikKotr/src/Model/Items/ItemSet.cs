/*
 * Holds an item set's id, name and buff list; CommanderItemInfo exposes the set of its item spec.
 */
using Belvevik.Kotr.Buffs;

namespace Belvevik.Kotr.Model.Items
{
	public class ItemSet
	{
		public ItemSet()
		{
		}

		public int Id { get; internal set; }
		internal string Name { set; get; }
		public BuffInfo[] Buffs { get; internal set; }
	}
}
