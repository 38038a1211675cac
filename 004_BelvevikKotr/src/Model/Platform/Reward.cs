/*
 * Turns a JSON reward entry into a position range, an amount and a RewardType. The type string is
 * first matched against exact names for the basic resources. It is then matched against prefixes
 * whose numeric suffix becomes RewardMetaData.typeId, and crafting rewards also take an optional
 * level. A string that matches neither stays RewardType.UNKNOWN with zeroed metadata.
 */
namespace Belvevik.Kotr.Model.Platform {
	using System;
	using Belvevik.Kotr.Api;
	using Newtonsoft.Json.Linq;

	public class Reward {
		public Reward(int startPosition, int endPosition, int amount, RewardType type, RewardMetaData metaData ) {
			StartPosition = startPosition;
			EndPosition = endPosition;
			Amount = amount;
			RewardType = type;
			MetaData = metaData;
		}
		
		/// <summary>
		/// Names without a trailing underscore are compared whole; names ending in an underscore
		/// are prefixes followed by an id.
		/// </summary>
		private static readonly string GOLD_REWARD = "gold";
		private static readonly string SILVER_REWARD = "silver";
		private static readonly string TROOP_REWARD = "troops_";
		private static readonly string MATERIAL_REWARD = "crafting_material_";
		private static readonly string CRAFTSTONE_REWARD = "crafting_stone_";
		private static readonly string ITEM_REWARD = "crafting_item_";
		private static readonly string CHEST_REWARD = "chest_";
		private static readonly string TIMBER_REWARD = "wood";
		private static readonly string STONE_REWARD = "stone";
		private static readonly string FOOD_REWARD = "food";
		private static readonly string ORE_REWARD = "ore";

		public int StartPosition { get; protected set; }	
		public int EndPosition { get; protected set; }	
		public int Amount { get; protected set; }

		public RewardType RewardType { get; protected set; }
		public RewardMetaData MetaData { get; protected set; }

		/// <summary>
		/// typeId and typeLevel stay 0 when the reward kind carries no id or level.
		/// </summary>
		public struct RewardMetaData {
			public int typeId;
			public int typeLevel;
		}

		public static Reward FromJson(JsonNode json) {
            // position is a two-element array: index 0 is the first position covered and index 1
            // the last.
            int startPos = (json["position"].list[0] as JsonNode).i;
            int endPos = (json["position"].list[1] as JsonNode).i;
            int amountVal = json["amount"].i;

            RewardType type = RewardType.UNKNOWN;
            string typeName = json["type"].str;

            var metaData = new RewardMetaData();
            // Exact names are tested before prefixes, so a plain name such as gold never reaches
            // the prefix branches.
            if (GOLD_REWARD.Equals(typeName)) {
                type = RewardType.GOLD;
            } else if (SILVER_REWARD.Equals(typeName)) {
                type = RewardType.SILVER;
            } else if (TIMBER_REWARD.Equals(typeName)) {
                type = RewardType.TIMBER;
            } else if (STONE_REWARD.Equals(typeName)) {
                type = RewardType.STONE;
            } else if (FOOD_REWARD.Equals(typeName)) {
                type = RewardType.FOOD;
            } else if (ORE_REWARD.Equals(typeName)) {
                type = RewardType.ORE;
            } else if (typeName.StartsWith(TROOP_REWARD)) {
                type = RewardType.TROOPS;
                // For troops_12, Split('_') gives two parts and index 1 yields typeId 12.
                metaData.typeId = Int32.Parse(typeName.Split('_') [1]);
            } else if (typeName.StartsWith(MATERIAL_REWARD)) {
                type = RewardType.CRAFTING_MATERIAL;
                // Crafting names have two underscores before the id: crafting_material_5 splits
                // into three parts and index 2 yields 5.
                metaData.typeId = Int32.Parse(typeName.Split('_') [2]);
                // level is optional; without it typeLevel stays 0.
                if (json.HasField("level")) {
                    metaData.typeLevel = json["level"].i;
                }
            } else if (typeName.StartsWith(CRAFTSTONE_REWARD)) {
                type = RewardType.CRAFTING_STONE;
                metaData.typeId = Int32.Parse(typeName.Split('_') [2]);
                if (json.HasField("level")) {
                    metaData.typeLevel = json["level"].i;
                }
            } else if (typeName.StartsWith(ITEM_REWARD)) {
                type = RewardType.CRAFTING_ITEM;
                metaData.typeId = Int32.Parse(typeName.Split('_') [2]);
                if (json.HasField("level")) {
                    metaData.typeLevel = json["level"].i;
                }
            } else if (typeName.StartsWith(CHEST_REWARD)) {
                type = RewardType.CHEST;
                // Same layout as troops: chest_3 yields typeId 3.
                metaData.typeId = Int32.Parse(typeName.Split('_') [1]);
            }

            return new Reward(startPos, endPos, amountVal, type, metaData);

		}
	}
}
