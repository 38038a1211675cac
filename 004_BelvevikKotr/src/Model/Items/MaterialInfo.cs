/*
 * Picks the refine cost of one material level. The level is one-based, so level 1 reads Levels[0].
 */
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model.Items
{
	public class MaterialInfo
	{
		public MaterialInfo(MaterialSpec spec, int level)
		{
			RefineCost = spec.Levels[level - 1].RefineCost;
		}

		public int RefineCost { get; private set; }
	}
}
