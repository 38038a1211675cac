using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Crafting and inventory settings. The lists start empty and are filled during parsing.
	/// </summary>
	[Serializable]
	public class CraftingConfig
	{
		private int _minPveLevel;

		internal CraftingConfig()
		{
			LootSlots = new List<LootSlotConfig>();
			InventoryExtensions = new List<InventoryExtension>();
			LootTiers = new List<int>();
		}

		/// <summary>
		/// Materials needed to refine an item one level.
		/// </summary>
		/// <value>The materials per refine.</value>
		public int MaterialsPerRefine
		{
			get;
			internal set;
		}

		/// <summary>
		/// The pve level required to loot a particular item type.
		/// </summary>
		/// <value>The minimum pve level.</value>
		internal int MinPveLevel
		{
			set { _minPveLevel = value; }
		}

		/// <summary>
		/// Base inventory size for items.
		/// </summary>
		/// <value>The size of the base inventory.</value>
		public int BaseInventorySize
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets the configuration for each loot slot.
		/// </summary>
		/// <value>The loot slots.</value>
		public List<LootSlotConfig> LootSlots
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets or sets the inventory extensions.
		/// </summary>
		/// <value>The inventory extensions.</value>
		public List<InventoryExtension> InventoryExtensions
		{
			get;
			private set;
		}

		/// <summary>
		/// The number of loot tiers that exist in the game
		/// </summary>
		/// <value>The loot tiers.</value>
		public List<int> LootTiers
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the blacksmith configuration.
		/// </summary>
		/// <value>The blacksmith config.</value>
		public BlacksmithConfig BlacksmithConfig
		{
			get;
			internal set;
		}
	}
}
