/*
 * Per-level data of a crafting stone. ItemInfo reads SellValue for each level and uses the
 * Weighting of the first level to rank rarity.
 */
namespace Belvevik.Kotr.Model.Items
{
	public class CraftingStoneLevelSpec
	{
		public CraftingStoneLevelSpec()
		{
		}

		public long Weighting { get; internal set; }

		public int RefineCost { get; internal set; }

		public int SellValue { get; internal set; }

		public float ChanceIncrease { get; internal set; }
	}
}
