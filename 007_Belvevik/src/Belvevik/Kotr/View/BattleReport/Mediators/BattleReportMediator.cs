/*
 * Lets the battle report screen read a report by id from BattleService and ask KingdomInfoService
 * for the opponent's kingdom info, which is handed back to the UI through OnUpdateOpponmentInfo.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.View.BattleReport.Mediators
{
	public class BattleReportMediator : BaseMediator
	{
		private BattleReportUI _ui;

		public BattleReportMediator(BattleReportUI ui)
		{
			this._ui = ui;
		}

		public Model.BattleReport GetReport(string battleId)
		{
			return BattleService.GetBattleReport(battleId);
		}

		public void GetOpponmentInfo(string oppId)
		{
			// The callback's userId is ignored; only the KingdomInfo reaches the UI.
			KingdomInfoService.Request(oppId, (string userId, KingdomInfo oppInfo) =>
			{				
				_ui.OnUpdateOpponmentInfo(oppInfo);

			}, false);
		}
	}
}
