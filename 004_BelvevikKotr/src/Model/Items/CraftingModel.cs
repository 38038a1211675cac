/*
 * Holds the crafting configuration as dictionaries keyed by integer id: crafting stone, material,
 * item type, item set and item specs. It reports STORE_AND_NOTIFY as its model action, and its
 * Reset does nothing.
 */
using Belvevik.Server.Api;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class CraftingModel : GSModel
	{
		public CraftingModel()
		{
		}

		internal override ModelAction Action
		{
			get { return ModelAction.STORE_AND_NOTIFY; }
		}
		
		public Dictionary<int, CraftingStoneSpec> CraftingStoneSpecs { get; set; }
		public Dictionary<int, MaterialSpec> MaterialSpecs { get; set; }
		public Dictionary<int, CommanderItemType> ItemTypes { get; set; }
		public Dictionary<int, ItemSet> ItemSets { get; set; }
		public Dictionary<int, ItemSpec> ItemSpecs { get; set; }

		internal override void Reset()
		{
		}
	}
}
