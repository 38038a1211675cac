/*
 * Gathers a player's inventories: loot slots and commander inventories keyed by string, a list of
 * item inventories, and a list of chests. All four collections start empty, and Chests cannot be
 * replaced from outside. The model reports STORE_AND_NOTIFY as its action, and its Reset does
 * nothing.
 */
using Belvevik.Server.Api;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class PlayerInventory : GSModel
	{
		public PlayerInventory()
		{
			CommanderLootSlots = new Dictionary<string, LootSlots>();
			CommanderInventories = new Dictionary<string, CommanderInventory>();
			ItemInventories = new List<ItemInventory>();
			Chests = new List<Chest>();
		}

		internal override ModelAction Action
		{
			get { return ModelAction.STORE_AND_NOTIFY; }
		}
		
		public Dictionary<string, LootSlots> CommanderLootSlots { get; set; }
		public Dictionary<string, CommanderInventory> CommanderInventories { get; set; }
		public List<ItemInventory> ItemInventories { get; set; }
		public List<Chest> Chests { get; private set; }

		internal override void Reset()
		{
		}
	}
}
