/*
 * Turns the "inventory" JSON object into a PlayerInventory by filling four collections in a fixed
 * pass: per-commander loot slots, per-commander equipped slots, item inventories, and chests keyed
 * by UUID. Loot slots and item inventories combine the server JSON with
 * ServerConfig.StaticModel.CraftingConfig, so that static config must be loaded before Parse runs.
 * Each private helper builds one model object from one JSON node and keeps nothing between calls.
 */
using Belvevik.Kotr.Model.Items;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
	public class InventoryParser : BaseModelParser
	{
		public override string Key
		{
			get
			{
				return "inventory";
			}
		}

		public InventoryParser(IDateTimeFactory dtf) : base(dtf)
		{
		}

		public override GSModel Parse(JsonNode inputJson)
		{
			var playerInventory = new PlayerInventory();
			foreach (string commanderId in inputJson["commander_loot_slots"].keys)
			{
				// Both commander maps are keyed by the raw string keys of their JSON objects, not
				// by IDs parsed to int.
				playerInventory.CommanderLootSlots[commanderId] = this.ParseLootSlots(inputJson["commander_loot_slots"][commanderId]);
			}
			foreach (string commanderId in inputJson["commander_inventories"].keys)
			{
				playerInventory.CommanderInventories[commanderId] = this.ParseCommanderInventory(inputJson["commander_inventories"][commanderId]);
			}
			foreach (JsonNode itemInventoryJson in inputJson["item_inventories"].list)
			{
				playerInventory.ItemInventories.Add(this.ParseItemInventory(itemInventoryJson));
			}
			var chestsJson = inputJson["chests"];
			foreach (string chestUuid in chestsJson.keys)
			{
				var chestJson = chestsJson[chestUuid];
				playerInventory.Chests.Add(this.ParseChest(chestUuid, chestJson));
			}
			return playerInventory;
		}

		private ItemInventory ParseItemInventory(JsonNode json)
		{
			var itemInventory = new ItemInventory();
			itemInventory.NumExtensions = json["num_extensions"].i;
			foreach (JsonNode json2 in json["allowed_item_types"].list)
			{
				// The item type is the enum value equal to the code of the string's first
				// character; any further characters are ignored.
				itemInventory.AllowedItemTypes.Add((ItemType)json2.str[0]);
			}
			foreach (JsonNode json3 in json["items"].list)
			{
				itemInventory.Items.Add(this.ParseInventoryItem(json3));
			}
			var craftingConfig = ServerConfig.StaticModel.CraftingConfig;
			// Size is the base plus the AdditionalSlots of the first NumExtensions tiers, in
			// order: a base of 20 with tiers adding 10, 15 and 20, and NumExtensions 2, gives 20 +
			// 10 + 15 = 45. NumExtensions must not exceed the number of configured tiers, because
			// the loop indexes straight into that list.
			itemInventory.InventorySize = craftingConfig.BaseInventorySize;
			for (int i = 0; i < itemInventory.NumExtensions; i++)
			{
				itemInventory.InventorySize += craftingConfig.InventoryExtensions[i].AdditionalSlots;
			}
			// With 2 of 3 tiers bought, the next tier is index 2; at 3 of 3 nothing is left, and
			// both next-extension fields take -1 as a marker.
			itemInventory.ExtensionsAvailable = (itemInventory.NumExtensions < craftingConfig.InventoryExtensions.Count);
			if (itemInventory.ExtensionsAvailable)
			{
				itemInventory.NextExtensionCost = craftingConfig.InventoryExtensions[itemInventory.NumExtensions].Cost;
				itemInventory.NextExtensionAdditionalSlots = craftingConfig.InventoryExtensions[itemInventory.NumExtensions].AdditionalSlots;
			}
			else
			{
				itemInventory.NextExtensionCost = -1;
				itemInventory.NextExtensionAdditionalSlots = -1;
			}
			return itemInventory;
		}

		private Chest ParseChest(string uuid, JsonNode json)
		{
			var chest = new Chest();
			chest.Version = json["version"].i;
			chest.Id = json["def_id"].i;
			chest.Uuid = uuid;
			chest.Definition = null;
			// Items keep their JSON order, while _chestItemCounts sums Count per item type, so two
			// entries of one type with counts 3 and 4 give that type a total of 7.
			foreach (JsonNode json2 in json["items"].list)
			{
				var chestItem = ChestItem.FromJson(json2);
				chest.Items.Add(chestItem);
				if (chest._chestItemCounts.ContainsKey(chestItem.Type))
				{
					chest._chestItemCounts[chestItem.Type] += chestItem.Count;
				}
				else
				{
					chest._chestItemCounts[chestItem.Type] = chestItem.Count;
				}
			}
			return chest;
		}

		private CommanderInventory ParseCommanderInventory(JsonNode json)
		{
			var commanderInventory = new CommanderInventory();
			if (json.HasField("slots"))
			{
				foreach (JsonNode jsonNode in json.GetField("slots").list)
				{
					// A JSON null entry is dropped and shifts later slots down, whereas an item_id
					// of -1 or less keeps its position as a null slot.
					if (jsonNode.type != JsonNode.Type.NULL)
					{
						if (jsonNode["item_id"].i > -1)
						{
							// Equipped slots are always built as ItemType.ITEM; no type field is
							// read for them.
							commanderInventory.Slots.Add(new ItemInfo(jsonNode["item_id"].i, ItemType.ITEM, jsonNode["level"].i));
						}
						else
						{
							commanderInventory.Slots.Add(null);
						}
					}
				}
			}
			return commanderInventory;
		}

		private LootSlots ParseLootSlots(JsonNode json)
		{
			var lootSlots = new LootSlots();
			if (json.HasField("slots"))
			{
				var craftingConfig = ServerConfig.StaticModel.CraftingConfig;
				// num counts only non-null slots, so the Nth non-null JSON slot is paired with
				// CraftingConfig.LootSlots[N]; a null in the list does not use up a config entry.
				int num = 0;
				foreach (JsonNode jsonNode in json.GetField("slots").list)
				{
					if (jsonNode.type != JsonNode.Type.NULL)
					{
						lootSlots.LootSlotList.Add(this.ParseLootSlot(jsonNode, craftingConfig.LootSlots[num]));
						num++;
					}
				}
			}
			// loot_tier is read whether or not a slots field exists.
			lootSlots.LootTier = json.GetField("loot_tier").i;
			return lootSlots;
		}

		private LootSlot ParseLootSlot(JsonNode json, LootSlotConfig config)
		{
			var lootSlot = new LootSlot();
			// Rental expiry and loot item stay unset when their fields are missing or null; the
			// cost, duration and default-lock values come from the matching config entry, not from
			// the server JSON.
			if (json.HasFieldValue("rental_expiry"))
			{
				lootSlot.RentalExpiryServer = DateTimeFactory.Parse(json.GetField("rental_expiry").str);
			}
			if (json.HasFieldValue("loot_item"))
			{
				lootSlot.LootItem = this.ParseItemInfo(json["loot_item"]);
			}
			lootSlot.Locked = json["is_locked"].b;
			lootSlot.RentalCost = config.RentalCost;
			lootSlot.ActiveRentalCost = config.ActiveRentalCost;
			lootSlot.RentalDuration = config.RentalDuration;
			lootSlot.IsLockedByDefault = config.IsLocked;
			return lootSlot;
		}

		private InventoryItem ParseInventoryItem(JsonNode json)
		{
			return new InventoryItem
			{
				Level = json["level"].i,
				Count = json["count"].i,
				SpecId = json["ref_id"].i,
				ItemType = (ItemType)json["type"].str[0]
			};
		}

		private ItemInfo ParseItemInfo(JsonNode json)
		{
			return new ItemInfo(json["item_id"].i, (ItemType)json["item_type"].str[0], json["item_level"].i);
		}
	}
}
