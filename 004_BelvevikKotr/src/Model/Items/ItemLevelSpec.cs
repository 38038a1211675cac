using Belvevik.Kotr.Buffs;

namespace Belvevik.Kotr.Model.Items
{
	/// <summary>
	/// Per-level data of an equipment item.
	/// </summary>
	public class ItemLevelSpec
	{
		private int weighting;

		public ItemLevelSpec()
		{
		}

		/// <summary>
		/// Only readable here; no code in this class sets it.
		/// </summary>
		public int Weighting { get { return weighting; } }
		public BuffGroupSpec Buff { get; internal set; }
		internal int CraftXp { set; get; }
		public float SuccessChance { get; internal set; }
		public int ResourceCost { get; internal set; }
		public int SellValue { get; internal set; }
	}
}
