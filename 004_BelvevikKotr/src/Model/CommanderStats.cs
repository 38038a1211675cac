/*
 * Extends AttackStats with the army points used and a write-only army points percentage.
 */
namespace Belvevik.Kotr.Model
{
	public class CommanderStats : AttackStats
	{
		private float _armyPointsPercentage;

		public CommanderStats()
		{
		}

		public int ArmyPointsUsed
		{
			get;
			internal set;
		}

		internal float ArmyPointsPercentage
		{
			set { _armyPointsPercentage = value; }
		}
	}
}
