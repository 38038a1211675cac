/*
 * Builds a Resources model from the player's resource block. Plain counts are read as GetField
 * integers, caps come from ParseResourceCaps, and gold_purchase becomes a list of purchase tiers
 * for each resource. The server key "wood" feeds the Timber fields, and GetResourceType maps each
 * gold_purchase key to a ResourceTypes value, throwing on unknown names.
 */
using System;
using System.Collections.Generic;
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class ResourcesParser : BaseModelParser
    {
        public ResourcesParser(IDateTimeFactory dtf) : base(dtf) { }

        public override string Key
        {
            get { return "resources"; }
        }

        public override GSModel Parse(JsonNode inputJson)
        {
            Resources resources = new Resources();
            resources.PremiumCurrency = inputJson.GetField("premium_currency").i;
            resources.Silver = inputJson.GetField("silver").i;
            resources.Food = inputJson.GetField("food").i;
            resources.Stone = inputJson.GetField("stone").i;
            resources.Timber = inputJson.GetField("wood").i;
            resources.Ore = inputJson.GetField("ore").i;
            resources.AvailableWorkers = inputJson.GetField("available_workers").i;
            resources.Population = inputJson.GetField("_population").i;
            resources.ResourceCaps = this.ParseResourceCaps(inputJson.GetField("resource_caps"));
            JsonNode resourcePurchase = inputJson.GetField("gold_purchase");
            // There is one pass per key of gold_purchase, and each key holds a list of tiers
            // parsed in order. The dictionary is set by index, so two keys that map to the same
            // type ("wood" and "TIMBER") leave only the list read last.
            foreach (string field in resourcePurchase.keys)
            {
                List<ResourcePurchaseItem> purchaseItems = new List<ResourcePurchaseItem>();
                foreach (JsonNode itemJson in resourcePurchase.GetField(field).list)
                {
                    purchaseItems.Add(this.ParseResourcePurchaseItem(itemJson));
                }
                resources.ResourcePurchaseCosts[this.GetResourceType(field)] = purchaseItems;
            }
            return resources;
        }

        private ResourcePurchaseItem ParseResourcePurchaseItem(JsonNode json)
        {
            return new ResourcePurchaseItem()
            {
                PercentageCapacity = (int)(json.GetField("pct").f * 100f),
                NumResources = json.GetField("resources_to_fill").i,
                GoldCost = json.GetField("gold_cost").i
            };
        }

        private ResourceCaps ParseResourceCaps(JsonNode json)
        {
            // Caps are read as numbers (n) and truncated to int by the cast, while the counts in
            // Parse are read directly with i.
            int food = (int) json.GetField("food").n;
            int stone = (int) json.GetField("stone").n;
            int timber = (int) json.GetField("wood").n;
            int ore = (int) json.GetField("ore").n;
            int silver = (int) json.GetField("silver").n;
            return new ResourceCaps(food, stone, timber, ore, silver);
        }

        private ResourceTypes GetResourceType(string name)
        {
            // Both "wood" and "TIMBER" map to TIMBER. Matching is exact and case-sensitive, so a
            // key like "Wood" falls through to the exception.
            if(name == "wood" || name == "TIMBER")
            {
                return ResourceTypes.TIMBER;
            }
            if(name == "ore")
            {
                return ResourceTypes.ORE;
            }
            if(name == "food")
            {
                return ResourceTypes.FOOD;
            }
            if(name == "stone")
            {
                return ResourceTypes.STONE;
            }
            if(name == "silver")
            {
                return ResourceTypes.SILVER;
            }
            throw new ArgumentException("Invalid resource type: " + name);
        }
    }
}
