/*
 * Exposes two BattleService level checks for the login defense report, each forwarding the
 * attacker's level and returning the service's answer unchanged.
 */
using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.View.BattleReport.Mediators
{
	public class LoginDefenseReportMediator : BaseMediator
	{

		public LoginDefenseReportMediator()
		{
		}

		public bool IsPvpAgainstTargetAllowed(int attackerLevel)
		{
			return BattleService.IsPvpAgainstTargetAllowed(attackerLevel);
		}

        public bool IsAttackerInLevelRange(int attackerLevel)
        {
            return BattleService.TargetInLevelBand(attackerLevel);
        }

	}
}
