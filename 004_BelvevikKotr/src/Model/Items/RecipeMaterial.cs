/*
 * Records one required material's inventory count at each level from 1 to the spec's MaxLevel,
 * with level n at index n-1; a level missing from the inventory counts as 0.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Items
{
	public class RecipeMaterial
	{
		public List<ItemInfo> Material { get; private set; }
		public List<int> TotalAvailable { get; private set; }
		public int AmountRequired { 
			get 
			{
				return 1; 
			}
		}

		public RecipeMaterial(MaterialSpec spec, ItemInventory materialInventory)
		{
			Material = new List<ItemInfo>();
			TotalAvailable = new List<int>(spec.MaxLevel);
			
			for(int level = 1; level <= spec.MaxLevel; level++)
			{
				Material.Add(new ItemInfo(spec.Id, ItemType.MATERIAL, level));

				InventoryItem availableItem = materialInventory.FindItem(spec.Id, level, ItemType.MATERIAL);
				int count = 0;
				if(availableItem != null)
				{
					count = availableItem.Count;
				}

				TotalAvailable.Add(count);
			}									

		}

		public int GetMaterialCount(int level)
		{
			// Out-of-range levels return 0 instead of throwing, so in Recipe a level beyond
			// MaxLevel reads as unavailable.
			if(level < 1 || level > TotalAvailable.Count)
				return 0;
			return TotalAvailable[level-1];
		}
		
	}
}
