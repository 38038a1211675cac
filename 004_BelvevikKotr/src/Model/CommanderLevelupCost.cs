namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// ExpToNextLevel is write-only and only stored in a field.
	/// </summary>
	public class CommanderLevelupCost
	{
		private int _expToNextLevel;

		public CommanderLevelupCost()
		{
		}

		/// <summary>
		/// Actual cost to level the commander up
		/// </summary>
		/// <value>The cost.</value>
		public int Cost
		{
			get;
			internal set;
		}

		/// <summary>
		/// Returns false if the commander's exp doesn't meet the requirements needed to level up
		/// </summary>
		public bool IsThresholdMet
		{
			get;
			internal set;
		}

		internal int ExpToNextLevel
		{
			set { _expToNextLevel = value; }
		}
	}
}
