/*
 * Holds one item level's crafting resource cost and base success chance, a fraction that Recipe
 * scales by 100; the buff can only be set here.
 */
using Belvevik.Kotr.Buffs;

namespace Belvevik.Kotr.Model.Items
{
	public class RecipeItemLevel
	{
		public int CraftResourceCost { get; private set; }
		public float BaseCraftingSuccessChance { get; private set; }
		private BuffGroupSpec Buff
		{
			set
			{
				buffGroupSpec = value;
			}
		}
		private BuffGroupSpec buffGroupSpec;

		public RecipeItemLevel(int resourceCost, float successChance, BuffGroupSpec buffValue)
		{
			Buff = buffValue;
			BaseCraftingSuccessChance = successChance;
			CraftResourceCost = resourceCost;
		}

	}
}
