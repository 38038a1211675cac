/*
 * Subscribes its events on construction; on each UpdateReports call it pushes the current scout
 * reports, then the battle reports, from their services into the combined report view.
 */
using Belvevik.Gripeclient.Service;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.View.BattleReport.Mediators {
	public class BattleReportsListMediator : BaseMediator {
		private BattleScoutReportView _ui;

		public BattleReportsListMediator( BattleScoutReportView ui ) {
			_ui = ui;
			RegisterEvents();
		}

		public void UpdateReports() {
			_ui.UpdateScoutReportsUI( ScoutingService.GetScoutReports() );
			_ui.UpdateBattleReportsUI( BattleService.GetBattleReports() );
		}
	}
}
