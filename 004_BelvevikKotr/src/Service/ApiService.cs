/*
 * Declares callback types for scout reports, both a single report and a list, and for new battle
 * reports, plus a two-mode ServiceState enum.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Scouting;

namespace Belvevik.Kotr.Service
{
	public delegate void OnScoutReportReceived( ScoutReportData report );
	public delegate void OnScoutReportsUpdated( List<ScoutReportData> report );

	public enum ServiceState
	{
		SyncOnly,
		EventsAndSync,
	}

	public delegate void OnNewBattleReportAdded( BattleReport report );
}
