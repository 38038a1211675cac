/*
 * Per-level data of a material. ItemInfo takes SellValue for each level and the Weighting of the
 * first level for rarity.
 */
namespace Belvevik.Kotr.Model.Items
{
	public class MaterialLevelSpec
	{
		public MaterialLevelSpec()
		{
		}

		public long Weighting { get; internal set; }

		public int SellValue { get; internal set; }

		public int RefineCost { get; internal set; }
	}
}
