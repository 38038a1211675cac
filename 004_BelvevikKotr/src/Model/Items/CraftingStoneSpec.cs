/*
 * Describes a crafting stone type with one Levels entry per level; the entry for level n sits at
 * index n - 1.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class CraftingStoneSpec
	{
		public CraftingStoneSpec()
		{
		}

		internal int MinLevel { set; get; }
		internal string Name { set; get; }
		public int MaxLevel { get; internal set; }
		internal CraftingType Type { set; get; }
		public List<CraftingStoneLevelSpec> Levels { get; internal set; }
		internal bool Dropping { set; get; }
		internal int Id { set; get; }
	}
}
