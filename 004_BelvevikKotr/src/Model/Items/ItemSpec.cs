/*
 * Describes a commander item: its type, set, required commander level, materials, research data,
 * and one Levels entry per level. ItemInfo reads Levels[level - 1] for sell value and buffs, and
 * Levels[0] for the rarity weighting.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class ItemSpec
	{
		public ItemSpec()
		{
		}

		public int CommanderLevel { get; internal set; }
		internal string Name { set; get; }
		public bool Craftable { get; internal set; }
		public CommanderItemType ItemType { get; internal set; }
		public List<ItemLevelSpec> Levels { get; internal set; }
		public List<MaterialSpec> Materials { get; internal set; }
		internal bool Dropping { set; get; }
		public ItemSet Set { get; internal set; }
		internal CommanderUseType CommanderUseType { set; get; }
		public int Id { get; internal set; }
		public ResourceTypes ResourceType { get; internal set; }
		public long ResearchTime { get; internal set; }
		public int ResearchCost { get; internal set; }
	}
}
