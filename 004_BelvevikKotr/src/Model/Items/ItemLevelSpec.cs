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
		/// Publicly readable; set internally when the level data is loaded.
		/// </summary>
		public int Weighting { get { return weighting; } internal set { weighting = value; } }
		public BuffGroupSpec Buff { get; internal set; }
		internal int CraftXp { set; get; }
		public float SuccessChance { get; internal set; }
		public int ResourceCost { get; internal set; }
		public int SellValue { get; internal set; }
	}
}
