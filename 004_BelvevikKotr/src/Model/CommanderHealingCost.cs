namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Resource costs and time needed to heal a commander. Only internal code can construct it.
	/// </summary>
	public class CommanderHealingCost
	{
		internal CommanderHealingCost()
		{
		}

		/// <summary>
		/// Gets the food cost.
		/// </summary>
		/// <value>The food cost.</value>
		public int FoodCost
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the wood cost.
		/// </summary>
		/// <value>The wood cost.</value>
		public int WoodCost
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the silver cost.
		/// </summary>
		/// <value>The silver cost.</value>
		public int SilverCost
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the ore cost.
		/// </summary>
		/// <value>The ore cost.</value>
		public int OreCost
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the time.
		/// </summary>
		/// <value>The ore time.</value>
		public long Time
		{
			get;
			set;
		}
	}
}
