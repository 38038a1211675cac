/*
 * Asks the game server to put an item into, or clear, a commander's equipment slot, and reports
 * the outcome through a CallbackContainer keyed by commander id. CanSwapItem is a local pre-check
 * that reads the commander's equipment list and the crafting inventory before a two-handed hand
 * item is equipped. EquipItem and UnEquipItem post to the same equip endpoint and differ only in
 * the item fields they send.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Service
{
	using Model;
	using Model.Items;
	using Belvevik.Server.Api;
    using Belvevik.Server.Core.Utils;
    using Belvevik.Server.Network;
    using Belvevik.Kotr.Utility;
    using Belvevik.Kotr.Context;

	public class EquipmentService : GSService
	{
		public EquipmentService(Belvevik.Server.Core.ServerContext context) : base(context) {	}

		private bool IsHandSlot(ItemInfo item)
		{
			return item != null && item.CommanderItemInfo != null && item.CommanderItemInfo.SlotType == SlotType.HAND;
		}

		/// <summary>
		/// Only two-handed hand items are restricted, and anything else returns true. The item is
		/// dereferenced without a null check, so callers must pass a non-null item.
		/// </summary>
		public bool CanSwapItem(ItemInfo item, int commanderId)
		{
			if (item.CommanderItemInfo != null && item.CommanderItemInfo.SlotType == SlotType.HAND)
			{
                
				if (item.CommanderItemInfo.IsTwoHanded)
				{
					var commanderService = Services.GetService<CommanderService>();
                    var craftService = KotrContext.Instance.ServerContext.Api.Services.GetService<CraftingService>();
					List<ItemInfo> equipment = commanderService.GetCommander(commanderId).CommanderEquipment;
                    ItemInventory inventory = craftService.GetItemInventory();
					// Checks equipment entries 1 and 4, with && binding tighter than ||. Both
					// empty always passes. One empty and the other holding a hand item needs one
					// free inventory space, and both holding hand items needs two. With
					// InventorySize 20 and 19 items, the single case passes (19 < 20) but the
					// double case fails (19 < 19). A non-hand item in either entry gives false.
					return equipment[1] == null && equipment[4] == null
						|| (equipment[1] == null && IsHandSlot(equipment[4]) || IsHandSlot(equipment[1]) && equipment[4] == null) && inventory.InventoryTotalItemCount < inventory.InventorySize
						|| IsHandSlot(equipment[1]) && IsHandSlot(equipment[4]) && inventory.InventoryTotalItemCount < inventory.InventorySize - 1;
				}
			}

			return true;
		}

		public void EquipItem(int commanderId, int slotIndex, int itemId, int level, CallbackContainer<int> callbacks)
		{
			var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CRAFTING_EQUIP_ITEM);
            
			JsonNode requestBody = new JsonNode(JsonNode.Type.OBJECT);
			requestBody.AddField("commander_id", commanderId);
			requestBody.AddField("slot", slotIndex);
			requestBody.AddField("item_id", itemId);
			requestBody.AddField("item_level", level);

			request.Body = requestBody.print();

			// On success the caller receives commanderId, not the item. On failure the error is
			// logged first and then looked up by the request's Uid.
			Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if(requestSuccessful){
                    callbacks.OnSuccess(commanderId);
                }
				else
				{
					LogUtils.LogWarning("Equipment Service: Request to equip item {0} to commander {1} in slot {2} failed.", itemId, commanderId, slotIndex);
                    callbacks.OnError(Errors.FetchError(request.Uid));
				}
			});
		}

        public void UnEquipItem(int commanderId, int slotIndex, CallbackContainer<int> callbacks)
        {
            var request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.CRAFTING_EQUIP_ITEM);

            JsonNode requestBody = new JsonNode(JsonNode.Type.OBJECT);
            requestBody.AddField("commander_id", commanderId);
            requestBody.AddField("slot", slotIndex);
            // Unequipping reuses the equip endpoint and sends -1 for both the item id and the
            // level.
            requestBody.AddField("item_id", -1);
            requestBody.AddField("item_level", -1);

            request.Body = requestBody.print();

            Dispatcher.DispatchRequest(request, (requestSuccessful) => {
                if(requestSuccessful){
                    callbacks.OnSuccess(commanderId);
                }
                else
                {
                    LogUtils.LogWarning("Equipment Service: Request to unequip commander {0} in slot {1} failed.", commanderId, slotIndex);
                    callbacks.OnError(Errors.FetchError(request.Uid));
                }
            });
        }
	}
}
