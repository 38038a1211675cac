/*
 * Per-battle commander result whose injury percentage, experience gained, level and streak flags
 * are set once by the constructor and then fixed by private setters.
 */
namespace Belvevik.Kotr.Model
{
	public class BattleCommander
	{
		#region Public Properties
		public bool StreakGained 
		{
			get; 
			private set;
		}
		public bool StreakLost 
		{
			get; 
			private set;
		}
		public float PercentageInjured 
		{
			get; 
			private set;
		}
		public int ExpGained 
		{
			get; 
			private set;
		}
		public int Level
		{
			get; 
			private set;
		}

		#endregion
		
		#region Constructor
		/// <summary>
		/// Values are stored as given, with no validation.
		/// </summary>
		public BattleCommander(float percentageInjured, int expGained, int level, bool streakGained, bool streakLost)
		{
			this.PercentageInjured = percentageInjured;
			this.ExpGained = expGained;
			this.Level = level;
			StreakGained = streakGained;
			StreakLost = streakLost;
		}
		#endregion
	}
}
