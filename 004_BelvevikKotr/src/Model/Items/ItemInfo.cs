/*
 * Wraps an item's spec id, type and level together with data that construction looks up in the
 * crafting configuration: sell value, rarity, and one type-specific info object. The constructor
 * picks the spec dictionary by type and reads the per-level entry at index Level - 1. It ranks
 * rarity by comparing the first level's weighting against the configured loot tiers. The typed
 * info getters then throw unless Type matches, and CompareTo orders items by rarity, then level,
 * then id.
 */
using Belvevik.Server.Core.Utils;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class ItemInfo : IComparable<ItemInfo>
	{
		protected MaterialInfo _materialInfo;
		protected CraftingStoneInfo _craftingStoneInfo;
		protected CommanderItemInfo _commanderItemInfo;

		/// <summary>
		/// Skips all spec lookups, so Rarity stays 0, SellValue is 0, and every info object stays
		/// null.
		/// </summary>
		protected ItemInfo()
		{
			SellValue = 0;
		}

		public ItemInfo(StoredItem item)
			: this(item.SpecId, item.ItemType, item.Level)
		{
		}

		public ItemInfo(int id, ItemType type, int level)
		{
			ItemId = id;
			Type = type;
			Level = level;

			int sellValue = 0;
			// Ids from 0 to int.MaxValue - 2 are looked up. Any other id skips the lookup, keeps
			// SellValue at 0 and gets the highest rarity tier.
			if (id < int.MaxValue - 1 && id >= 0)
			{
				if (Type == ItemType.MATERIAL)
				{
					Dictionary<int, MaterialSpec> materialSpecs = ServerConfig.Crafting.MaterialSpecs;
					// Level is one-based here, so level 1 reads Levels[0]. A material id missing
					// from the dictionary makes the indexer throw KeyNotFoundException.
					sellValue = materialSpecs[ItemId].Levels[Level - 1].SellValue;
					_materialInfo = new MaterialInfo(materialSpecs[ItemId], level);
					Rarity = CalculateRarity(materialSpecs[ItemId].Levels[0].Weighting);
				}
				else if (Type == ItemType.CRAFTING_STONE)
				{
					Dictionary<int, CraftingStoneSpec> materialSpecs = ServerConfig.Crafting.CraftingStoneSpecs;
					sellValue = materialSpecs[ItemId].Levels[Level - 1].SellValue;
					_craftingStoneInfo = new CraftingStoneInfo(materialSpecs[ItemId], level);
					Rarity = CalculateRarity(materialSpecs[ItemId].Levels[0].Weighting);
				}
				else if (Type == ItemType.ITEM)
				{
					Dictionary<int, ItemSpec> itemSpecs = ServerConfig.Crafting.ItemSpecs;
					// Unlike the other types, a missing item spec is checked explicitly, logged,
					// and turned into an InvalidOperationException.
					if (itemSpecs.ContainsKey(id))
					{
						_commanderItemInfo = new CommanderItemInfo(itemSpecs[id], level - 1);
						sellValue = itemSpecs[ItemId].Levels[Level - 1].SellValue;
						Rarity = CalculateRarity(itemSpecs[ItemId].Levels[0].Weighting);
					}
					else
					{
						LogUtils.LogError(
							"Iteminfo: CraftingModel.ItemSpecs does not have data for id:{0}",
							id
						);
						throw new InvalidOperationException(string.Format("Iteminfo: CraftingModel.ItemSpecs does not have data for id:{0}", id));
					}
				}
				else
				{
					// Types without a spec lookup get the highest rarity tier, because no int tier
					// is greater than long.MaxValue.
					Rarity = CalculateRarity(long.MaxValue);
				}
			}
			else
			{
				Rarity = CalculateRarity(long.MaxValue);
			}

			this.SellValue = sellValue;
		}

		public int ItemId { get; set; }

		public ItemType Type { get; set; }

		public int Level { get; set; }

		public int SellValue { get; protected set; }

		public bool IsMaterial { get { return (this.Type == ItemType.MATERIAL); } }

		public bool IsItem { get { return (this.Type == ItemType.ITEM); } }

		public int Rarity { get; protected set; }

		/// <summary>
		/// Each typed info getter throws InvalidOperationException when Type does not match. For an
		/// item built by CreateDebugItem, it returns null.
		/// </summary>
		public MaterialInfo MaterialInfo
		{
			get
			{
				if (Type != ItemType.MATERIAL)
				{
					throw new InvalidOperationException(string.Format("You cannot access MaterialInfo of an item of type {0}", Type.ToString()));
				}
				return _materialInfo;
			}
		}

		public CraftingStoneInfo CraftingStoneInfo
		{
			get
			{
				if (Type != ItemType.CRAFTING_STONE)
				{
					throw new InvalidOperationException(string.Format("You cannot access CraftingStoneInfo of an item of type {0}", Type.ToString()));
				}
				return _craftingStoneInfo;
			}
		}

		public CommanderItemInfo CommanderItemInfo
		{
			get
			{
				if (Type != ItemType.ITEM)
				{
					throw new InvalidOperationException(string.Format("You cannot access CommanderItemInfo of an item of type {0}", Type.ToString()));
				}
				return _commanderItemInfo;
			}
		}

		public static ItemInfo CreateDebugItem(int id, ItemType type, int level)
		{
			return new ItemInfo { ItemId = id, Type = type, Level = level };
		}

		/// <summary>
		/// Null sorts before any item. Example: an item with rarity 2 and level 5 sorts after one
		/// with rarity 1 and level 9, because rarity is compared before level.
		/// </summary>
		public int CompareTo(ItemInfo that)
		{
			if (that == null) return 1;
			if (this.Rarity > that.Rarity) return 1;
			if (this.Rarity < that.Rarity) return -1;

			if (this.Level > that.Level) return 1;
			if (this.Level < that.Level) return -1;

			if (this.ItemId > that.ItemId) return 1;
			if (this.ItemId < that.ItemId) return -1;

			return 0;
		}

		/// <summary>
		/// Returns one plus the index of the first tier above the weighting, or Count + 1 when no
		/// tier is above it. Example with tiers 100, 1000, 5000: weighting 50 gives 1, 100 gives 2,
		/// 2000 gives 3, and 10000 gives 4.
		/// </summary>
		protected int CalculateRarity(long weighting)
		{
			List<int> lootTiers = ServerConfig.StaticModel.CraftingConfig.LootTiers;

			for (int i = 0; i < lootTiers.Count; i++)
			{
				if (weighting < lootTiers[i])
				{
					return i + 1;
				}
			}
			return lootTiers.Count + 1;
		}

		public override string ToString()
		{
			return string.Format("[ItemInfo: ItemId={0}, Type={1}, Level={2}, SellValue={3}, IsMaterial={4}, IsItem={5}, Rarity={6}]", ItemId, Type, Level, SellValue, IsMaterial, IsItem, Rarity);
		}
	}
}
