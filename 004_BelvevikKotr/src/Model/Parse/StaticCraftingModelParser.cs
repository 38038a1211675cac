/*
 * Builds the static CraftingModel from five JSON maps keyed by id. Order matters here. Crafting
 * stones, materials, item types and item sets are parsed first, because ParseItemSpecs looks up
 * each item's material_ids, item_type_id and set_id in those dictionaries. An item that names an
 * id missing there makes the dictionary indexer throw. Item sets and item levels also read buff
 * data from ServerConfig.StaticModel.BuffStaticModels, so that model has to be loaded before this
 * parser runs. Each plural helper turns the object keys into ints with Int32.Parse and fills a
 * Dictionary with Add.
 */
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Model.Items;
using Belvevik.Server.Api;
using Belvevik.Server.System;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Parse
{
    public class StaticCraftingModelParser : BaseModelParser
    {
        public StaticCraftingModelParser(IDateTimeFactory dtf) : base(dtf) { }

        public override string Key
        {
            get { return "static_crafting_model"; }
        }

        public override GSModel Parse(JsonNode inputJson)
        {
            CraftingModel model = new CraftingModel();
            model.CraftingStoneSpecs = this.ParseCraftingStoneSpecs(inputJson["crafting_stone_specs"]);
			
			model.MaterialSpecs = this.ParseMaterialSpecs(inputJson["material_specs"]);

			// material is the same dictionary object as model.MaterialSpecs. The item specs
			// therefore reference the very MaterialSpec instances stored in the model.
			Dictionary<int, MaterialSpec> material = model.MaterialSpecs;
            model.ItemTypes = this.ParseCommanderItemTypes(inputJson["item_types"]);
            model.ItemSets = this.ParseItemSets(inputJson["item_sets"]);
            model.ItemSpecs = this.ParseItemSpecs(inputJson["item_specs"], material, model.ItemTypes, model.ItemSets);
            return model;
        }

        private Dictionary<int, CraftingStoneSpec> ParseCraftingStoneSpecs(JsonNode json)
        {
            Dictionary<int, CraftingStoneSpec> result = new Dictionary<int, CraftingStoneSpec>();
            // Each key is a JSON object name holding a number; for example, "12" becomes 12. A key
            // that is not numeric makes Int32.Parse throw FormatException.
            foreach (string id in json.keys)
            {
                result.Add(Int32.Parse(id), this.ParseCraftingStoneSpec(json[id]));
            }
            return result;
        }

        private CraftingStoneSpec ParseCraftingStoneSpec(JsonNode json)
        {
            List<CraftingStoneLevelSpec> levels = new List<CraftingStoneLevelSpec>();            
            // The levels list keeps the order of the JSON array.
            foreach (JsonNode levelJson in json["levels"].list)
            {
                levels.Add(this.ParseCraftingStoneLevelSpec(levelJson));
            }
            CraftingStoneSpec spec = new CraftingStoneSpec();
            spec.MinLevel = json["min_level"].i;
            spec.Name = json["name"].str;
            spec.MaxLevel = json["max_level"].i;
            // type is cast straight to CraftingType with no range check, so an unlisted number
            // becomes an unnamed enum value rather than an error.
            spec.Type = (CraftingType) json["type"].i;
            spec.Levels = levels;
            spec.Dropping = json["dropping"].b;
            spec.Id = json["id"].i;
            return spec;
        }

        private CraftingStoneLevelSpec ParseCraftingStoneLevelSpec(JsonNode json)
        {
            return new CraftingStoneLevelSpec()
            {
                Weighting = json["weighting"].l,
                RefineCost = json["refine_cost"].i,
                SellValue = json["sell_value"].i,
                ChanceIncrease = json["chance_increase"].f
            };
        }

        private MaterialSpec ParseMaterialSpec(JsonNode json)
        {
            List<MaterialLevelSpec> levels = new List<MaterialLevelSpec>();
            foreach (JsonNode levelJson in json["levels"].list)
            {
                levels.Add(this.ParseMaterialLevelSpec(levelJson));
            }
            MaterialSpec spec = new MaterialSpec();
            spec.MinLevel = json["min_level"].i;
            spec.Name = json["name"].str;
            spec.MaxLevel = json["max_level"].i;
            // As with crafting stones, material_type is cast to MaterialType without a range
            // check.
            spec.MaterialType = (MaterialType) json["material_type"].i;
            spec.Levels = levels;
            spec.Dropping = json["dropping"].b;
            spec.Id = json["id"].i;
            return spec;
        }

        private Dictionary<int, MaterialSpec> ParseMaterialSpecs(JsonNode json)
        {
            Dictionary<int, MaterialSpec> result = new Dictionary<int, MaterialSpec>();
            foreach (string id in json.keys)
            {
                result.Add(Int32.Parse(id), this.ParseMaterialSpec(json[id]));
            }
            return result;
        }

        private MaterialLevelSpec ParseMaterialLevelSpec(JsonNode json)
        {
            return new MaterialLevelSpec()
            {
                SellValue = json["sell_value"].i,
                RefineCost = json["refine_cost"].i,
                Weighting = json["weighting"].l
            };
        }

        private CommanderItemType ParseCommanderItemType(JsonNode json)
        {
            return new CommanderItemType()
            {
                SlotType = (SlotType) json["slot_type"].i,
                Hands = json["hands"].i,
                Id = json["id"].i,
                Name = json["name"].str
            };
        }

        private Dictionary<int, CommanderItemType> ParseCommanderItemTypes(JsonNode json)
        {
            Dictionary<int, CommanderItemType> result = new Dictionary<int, CommanderItemType>();
            foreach (string id in json.keys)
            {
                result.Add(Int32.Parse(id), this.ParseCommanderItemType(json[id]));
            }
            return result;
        }

        private ItemSet ParseItemSet(JsonNode json)
        {
            ItemSet itemSet = new ItemSet()
            {
                Id = json["id"].i,
                Name = json["name"].str
            };


            // buff_group_id is resolved through the shared buff static model to a list of
            // BuffSpec. Each spec becomes a BuffInfo in list order, giving one array slot per
            // spec.
            List<BuffSpec> buffSpecs = ServerConfig.StaticModel.BuffStaticModels.GetBuffSpecsFromGroupId( json["buff_group_id"].i);

            itemSet.Buffs = new BuffInfo[buffSpecs.Count];

            if (buffSpecs != null)
            {
                int i = 0;
                foreach (BuffSpec buffSpec in buffSpecs)
                {             
                    itemSet.Buffs[i++] = BuffInfo.FromBuffSpec(buffSpec);
                }
            }

            return itemSet;
        }

        private Dictionary<int, ItemSet> ParseItemSets(JsonNode json)
        {
            Dictionary<int, ItemSet> result = new Dictionary<int, ItemSet>();
            foreach (string id in json.keys)
            {
                result.Add(Int32.Parse(id), this.ParseItemSet(json[id]));
            }
            return result;
        }

        private ItemSpec ParseItemSpec(JsonNode json, Dictionary<int, MaterialSpec> materialSpecs, Dictionary<int, CommanderItemType> itemTypes, Dictionary<int, ItemSet> itemSets)
        {
            List<ItemLevelSpec> levels = new List<ItemLevelSpec>();
            foreach (JsonNode levelJson in json["levels"].list)
            {
                levels.Add(this.ParseItemLevelSpec(levelJson));
            }
            List<MaterialSpec> materials = new List<MaterialSpec>();
            // Each material id is looked up in the material map parsed earlier, so an item shares
            // MaterialSpec objects with the model; for example, ids [3, 7] give the specs stored
            // under 3 and 7.
            foreach (JsonNode materialId in json["material_ids"].list)
            {
                materials.Add(materialSpecs[materialId.i]);
            }
            
            // The name is lower-cased and "wood" becomes "timber", and this Enum.Parse ignores
            // case. As a result "WOOD", "Wood" and "TIMBER" all give ResourceTypes.TIMBER.
            string dbResName = json["resource_type"].str.ToLower();
            
            if(dbResName.Equals("wood"))
                dbResName = "timber";
            
			ItemSpec spec = new ItemSpec()
            {
                CommanderLevel = json["commander_level"].i,
                Name = json["name"].str,
                Craftable = json["craftable"].b,
                ItemType = itemTypes[json["item_type_id"].i],
                Levels = levels,
                Materials = materials,
                Dropping = json["dropping"].b,
                Set = itemSets[json["set_id"].i],
                CommanderUseType = (CommanderUseType)json["commander_use_type"].i,
                Id = json["id"].i,
                ResourceType = (ResourceTypes)Enum.Parse(typeof(ResourceTypes), dbResName, true), 
                ResearchCost = json["research_cost"].i,
                ResearchTime = json["research_time"].i * 1000 //result in ms
            }; 
			return spec;
		}

        private Dictionary<int, ItemSpec> ParseItemSpecs(JsonNode json, Dictionary<int, MaterialSpec> materialSpecs, Dictionary<int, CommanderItemType> itemTypes, Dictionary<int, ItemSet> itemSets)
        {
            Dictionary<int, ItemSpec> result = new Dictionary<int, ItemSpec>();
            foreach (string id in json.keys)
            {
                // Items are parsed only after all the lookup dictionaries they depend on are
                // complete.
                result.Add(Int32.Parse(id), this.ParseItemSpec(json[id], materialSpecs, itemTypes, itemSets));
            }
            return result;
        }

        private ItemLevelSpec ParseItemLevelSpec(JsonNode json)
        {
            // Each level's buff group is read from the shared buff static model by its
            // buff_group_id, so that model must already be loaded.
            BuffGroupSpec buffSpec = ServerConfig.StaticModel.BuffStaticModels.BuffGroupSpecs[json["buff_group_id"].i];
            return new ItemLevelSpec()
            {
                Buff = buffSpec,
                Weighting = json["weighting"].i,
                CraftXp = json["craft_xp"].i,
                SuccessChance = json["success_chance"].f,
                ResourceCost = json["resource_cost"].i,                
                SellValue = json["sell_value"].i
            };
        }
    }
}
