/*
 * Builds a view of one craftable item from its spec, the blacksmith's researched ids, the material
 * and item inventories and the research queue. All of these are read once in the constructor,
 * which stores per-level material availability, level costs and crafting-stone counts. Later
 * queries read those stored lists, so an inventory change needs a new Recipe. Only GetCraftability
 * fetches the current resource amount on each call. Item levels start at 1 and are found at list
 * index level-1 throughout.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class Recipe
	{
		public ItemInfo Item { get; private set; }
		public List<RecipeMaterial> RequiredMaterials { get; private set; }
		public List<bool> ItemLevelAvailability { get; private set; }
		public List<RecipeItemLevel> ItemLevels { get; private set; }
		public ResourceTypes CraftResourceType { get; private set; }
		public int ResearchCost {get; private set;}
		public bool IsResearched { get; private set; }
        /// <summary>
        /// True only when the constructor found a matching queued task; the queue is searched only
        /// for items not yet researched, so a researched item never reports research in progress.
        /// </summary>
        public bool IsResearching { get { return (ResearchTask != null); } }
		/// <summary>
		/// Captured once in the constructor: true when the item inventory then had at least one
		/// empty slot.
		/// </summary>
		public bool ItemInvetorySpaceAvailable { get; private set; }
		private ItemSpec _spec;
		public long ResearchTime { get; private set; }
		public PendingTask ResearchTask { get; private set; }

		public long ResearchTimeRemaining { get { return IsResearching ? ResearchTask.RemainingTime : 0; } }
		public float ResearchProgress { get { return IsResearching ? ResearchTask.Progress : 0; } }

		public List<RecipeItem> CraftingStones
		{
			get ;
			private set;
		}

		public Recipe(Blacksmith blacksmith, ItemSpec itemSpec, ItemInventory materialInventory, ItemInventory itemInventory, TaskQueue taskQueue, int itemLevel = 1)
		{
			_spec = itemSpec;
	    	RequiredMaterials = new List<RecipeMaterial>(9);
			ItemLevels = new List<RecipeItemLevel>(9);
	    	CraftingStones = new List<RecipeItem>(9);
	    	ItemLevelAvailability = new List<bool>(6);
			Item = new ItemInfo(itemSpec.Id, ItemType.ITEM, itemLevel);
			CraftResourceType = itemSpec.ResourceType;
			ItemInvetorySpaceAvailable = itemInventory.EmptySlotCount > 0;
            ResearchTime = itemSpec.ResearchTime;
            ResearchCost = itemSpec.ResearchCost;
			IsResearched = blacksmith.ResearchedItems.Contains (itemSpec.Id);
			ResearchTask = null;

			if (!IsResearched)
			{
				List<PendingTask> researchQueue = taskQueue.Research;
				foreach(PendingTask task in researchQueue)
				{
					// if it's an item research and the id is the same..
					if(task.Itemtype == 2 && task.ItemId == itemSpec.Id)
					{
						// The loop does not stop on a match, so if several queued tasks match, the
						// last one in queue order is kept.
						ResearchTask = task;
					}
				}
			}


			foreach (MaterialSpec material in itemSpec.Materials)
			{
				RequiredMaterials.Add(new RecipeMaterial(material, materialInventory));
			}

			// Entry i-1 of ItemLevelAvailability covers item level i and is true when every
			// required material has at least AmountRequired items of that same level; e.g. a
			// material with counts [3, 0] makes level 1 available and level 2 not, and with no
			// materials every level is available.
			for(int i = 1; i <= itemSpec.Levels.Count; i++)
			{
				bool isAvailable = true;
				foreach (RecipeMaterial reqMaterial in RequiredMaterials)
				{
					isAvailable &= reqMaterial.GetMaterialCount(i) >= reqMaterial.AmountRequired;
					if(!isAvailable)
						break;
				}

				ItemLevelAvailability.Add(isAvailable);
			}

			// Added in spec order, so ItemLevels[n-1] describes level n and lines up with
			// ItemLevelAvailability.
			foreach (ItemLevelSpec level in itemSpec.Levels)
			{
				ItemLevels.Add(new RecipeItemLevel(level.ResourceCost, level.SuccessChance, level.Buff));
			}

			Dictionary<int,CraftingStoneSpec> craftingStoneSpecs = ServerConfig.Crafting.CraftingStoneSpecs;
			// CraftingStones ends up flat, one entry per level of each stone spec in key
			// enumeration order, and GetSuccessChance indexes it by that position.
			foreach (int stoneScpecId in craftingStoneSpecs.Keys)
			{
			    CraftingStoneSpec stoneSpec = craftingStoneSpecs[stoneScpecId];
			    for (int lvl = 1; lvl <= stoneSpec.Levels.Count; lvl++)
			    {
			        InventoryItem stone = materialInventory.FindItem(1, lvl, ItemType.CRAFTING_STONE);
			        int count = 0;
                    ItemInfo item = new ItemInfo(1, ItemType.CRAFTING_STONE, lvl);
			        if (stone != null)
			        {
			            count = stone.Count;
			        }

			        CraftingStones.Add(new RecipeItem(item, count));
			    }
			}
	    }

		public CraftabilityReport GetCraftability(int level)
		{
			if (level < 1 || level > ItemLevels.Count)
				throw new System.InvalidOperationException(string.Format("Invalid level {0}, must be between 1 and {1} (inclusive)", level, ItemLevels.Count));

			// Resources are fetched on each call, while the material and space flags come from the
			// constructor.
			Belvevik.Kotr.Model.Resources resources = Belvevik.Kotr.Context.KotrContext.Instance.ServerContext.Api.Models.FetchModel<Belvevik.Kotr.Model.Resources>();
			int resourceAvailable = resources.GetAvailableAmount(_spec.ResourceType);

			bool resourceCostAvailable = ItemLevels[level-1].CraftResourceCost <= resourceAvailable;
			bool materialAvailable = ItemLevelAvailability[level-1];

			return new CraftabilityReport(resourceCostAvailable, materialAvailable, ItemInvetorySpaceAvailable);
		}

		public int GetSpeedupCost()
		{
			if(IsResearching)
			{

				// Remaining time is divided by 1000 with truncation before costing, so 65900
				// becomes 65.
				return Belvevik.Kotr.Utility.Utils.GetSpeedupCost((int)(ResearchTask.RemainingTime / 1000), ServerConfig.StaticModel.Config.SpeedupConfig.EquipmentCost);
			}
			else
				return 0;
		}

		public int GetSuccessChance(int itemLevel, int craftingStoneLevel)
		{
			// A stone level of 0 means no stone; any index outside the lists returns 0 rather than
			// throwing.
			if(itemLevel > ItemLevels.Count || itemLevel < 1 || craftingStoneLevel > CraftingStones.Count || craftingStoneLevel < 0)
				return 0; // Data out of bounds
			float baseChance = ItemLevels[itemLevel-1].BaseCraftingSuccessChance;
			float stoneBuff = 0;
			if(craftingStoneLevel > 0)
			{
				ItemInfo stone = CraftingStones[craftingStoneLevel-1].Item;
				stoneBuff = stone.CraftingStoneInfo.ChanceIncrease;
			}

			// Display 30, 60, ... instead of 0.3000001
			float sumChance = (baseChance + stoneBuff) * 100f;

			// Both chances are fractions: base 0.3 plus stone 0.25 gives 55, and 0.9 plus 0.2
			// gives 110, capped to 100; the int cast truncates.
			return System.Math.Min(100, (int)sumChance);
		}
	}
}
