/*
 * Parses a chest order from JSON, splitting its content entries into a player item list and an
 * alliance item list.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class ChestOrder
	{
		public ChestOrder()
		{
		}

		public List<ChestItem> PlayerContents { get; private set; }
		public List<ChestItem> AllianceContents { get; private set; }
		public int ChestId { get; private set; }

		private string OrderId { set; get; }

		public static ChestOrder FromJson(JsonNode order)
		{
			ChestOrder chestOrder = new ChestOrder();

			List<ChestItem> playerItems = new List<ChestItem>();
			List<ChestItem> allianceItems = new List<ChestItem>();
			// Entries of type U go to PlayerContents and entries of type A go to AllianceContents;
			// any other type is skipped. Each entry carries its items under contents.
			if (order.HasField("content"))
			{
				foreach (JsonNode item in order["content"].list)
				{
					if (item["type"].str == "U")
					{
						foreach (JsonNode subItem in item["contents"].list)
						{
							playerItems.Add(ChestItem.FromJson(subItem));
						}
					}
					else if (item["type"].str == "A")
					{
						foreach (JsonNode subItem in item["contents"].list)
						{
							allianceItems.Add(ChestItem.FromJson(subItem));
						}
					}
				}
			}

			// Both lists are assigned even when there is no content field, so a parsed order has
			// empty lists rather than null ones. An order made with the public constructor leaves
			// them null.
			chestOrder.PlayerContents = playerItems;
			chestOrder.AllianceContents = allianceItems;
			chestOrder.ChestId = order.GetField("chest_id").i;
			chestOrder.OrderId = order.GetField("chest_order_id").str;

			return chestOrder;
		}
	}
}
