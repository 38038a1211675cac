/*
 * Describes a purchasable chest: its display fields, price, ordering priority, optional offer
 * expiry, and three groups of items (fixed items, choice groups and gifts). FromJson starts from
 * the placeholder values of the parameterless constructor and overwrites them with parsed fields,
 * so optional fields that are absent from the JSON keep those defaults. TimeRemaining reads the
 * current time from the shared KotrContext date-time factory. The copy constructor gives the copy
 * its own lists.
 */
using Belvevik.Kotr.Context;
using Belvevik.Server.Core.Utils;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class ChestDefinition
	{
		private const string SPECIAL_CATEGORY = "special";

		/// <summary>
		/// Copies every property. The three lists are new lists that hold the same element objects.
		/// Adding to or removing from a copy's list leaves the source untouched, but the ChestItem
		/// and ItemChoice instances are still shared.
		/// </summary>
		public ChestDefinition(ChestDefinition other)
		{
			this.Category = other.Category;
			this.DynamicItems = new List<ItemChoice>(other.DynamicItems);
			this.Color = other.Color;
			this.Expiry = other.Expiry;
			this.Gifts = new List<ChestItem>(other.Gifts);
			this.Icon = other.Icon;
			this.Id = other.Id;
			this.Price = other.Price;
			this.Priority = other.Priority;
			this.StaticItems = new List<ChestItem>(other.StaticItems);
			this.Summary = other.Summary;
			this.Title = other.Title;
		}

		public ChestDefinition()
		{
			this.Category = SPECIAL_CATEGORY;
			this.DynamicItems = new List<ItemChoice>();
			this.Color = "#FFFFFF";
			// Tick 0 equals DateTime.MinValue, which TimeRemaining treats as no expiry and reports
			// as 0.
			this.Expiry = new DateTime(0);
			this.Gifts = new List<ChestItem>();
			this.Icon = "loot_crate";
			this.Id = 0;
			this.Price = 50;
			this.Priority = 1;
			this.StaticItems = new List<ChestItem>();
			this.Summary = "Dummy Summary";
			this.Title = "Dummy title";
		}

		public string Icon { get; private set; }
		public string Category { get; private set; }
		public string Title { get; private set; }
		public string Summary { get; private set; }
		public int Price { get; private set; }
		public int Id { get; private set; }
		public int Priority { get; private set; }
		public List<ChestItem> StaticItems { get; private set; }
		public List<ItemChoice> DynamicItems { get; private set; }
		public List<ChestItem> Gifts { get; private set; }
		public DateTime Expiry { get; private set; }
		public string Color { get; private set; }

		/// <summary>
		/// A chest built with the parameterless constructor counts as special, because its category
		/// defaults to this value.
		/// </summary>
		public bool IsSpecial { get { return (this.Category == SPECIAL_CATEGORY); } }
		public long TimeRemaining
		{
			get
			{
				if (Expiry == DateTime.MinValue)
				{
					return 0;
				}

				DateTime now = KotrContext.Instance.DateTimeFactory.UtcNow;
				// Expiry passes through DateTimeUtils.ServerToLocalTime before it is compared with
				// the factory's UtcNow.
				DateTime when = DateTimeUtils.ServerToLocalTime(Expiry);

				if (now.Ticks > when.Ticks)
				{
					return 0;
				}

				// Example: an expiry that converts to 90 seconds after now returns 90000. An
				// expiry that has already passed, or no expiry at all, returns 0.
				TimeSpan remaining = (when - now);

				return (long)Math.Max(0, remaining.TotalMilliseconds);
			}
		}

		public static ChestDefinition FromJson(JsonNode json)
		{
			ChestDefinition chestDef = new ChestDefinition();
			chestDef.Id = json["chest_id"].i;
			chestDef.Category = json["category"].str;
			chestDef.Icon = json["icon"].str;
			chestDef.Price = json["price"].i;
			chestDef.Priority = json["priority"].i;
			chestDef.Summary = json["summary"].str;
			chestDef.Title = json["title"].str;

			// Without a color field the chest keeps the default #FFFFFF.
			if (json.HasField("color"))
			{
				chestDef.Color = json["color"].str;
			}

			// valid_until is read only from inside offer_details; without it, Expiry stays at tick
			// 0.
			if (json.HasField("offer_details"))
			{
				var offerDetails = json["offer_details"];
				if (offerDetails.HasField("valid_until"))
				{
					chestDef.Expiry = KotrContext.Instance.DateTimeFactory.Parse(offerDetails.GetField("valid_until").str);
				}
			}

			JsonNode content = json["content"];

			if (content.HasField("static"))
			{
				foreach (JsonNode item in content["static"].list)
				{
					chestDef.StaticItems.Add(ChestItem.FromJson(item));
				}
			}

			// Each dynamic entry is itself a list, and its items become one ItemChoice.
			if (content.HasField("dynamic"))
			{
				foreach (JsonNode item in content["dynamic"].list)
				{
					List<ChestItem> items = new List<ChestItem>();
					foreach (JsonNode choiceItem in item.list)
					{
						items.Add(ChestItem.FromJson(choiceItem));
					}

					chestDef.DynamicItems.Add(new ItemChoice(items));
				}
			}

			if (content.HasField("gifts"))
			{
				foreach (JsonNode item in content["gifts"].list)
				{
					chestDef.Gifts.Add(ChestItem.FromJson(item));
				}
			}

			return chestDef;
		}
	}
}
