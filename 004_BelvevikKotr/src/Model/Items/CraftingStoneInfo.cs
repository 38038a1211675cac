/*
 * Picks the refine cost and chance increase for one crafting stone level. The level is one-based,
 * so level 1 reads Levels[0].
 */
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model.Items
{
	public class CraftingStoneInfo
	{
		public CraftingStoneInfo(CraftingStoneSpec spec, int level)
		{
			RefineCost = spec.Levels[level - 1].RefineCost;
			ChanceIncrease = spec.Levels[level - 1].ChanceIncrease;
		}

		public int RefineCost { get; private set; }

		public float ChanceIncrease { get; private set; }
	}
}
