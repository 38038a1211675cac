/*
 * Connects a scouting screen to the scouting, kingdom-info and settlement services. The
 * constructor subscribes to sync completion and to scout reports. Each sync or arriving report
 * asks for the target kingdom's info again, turns it into a scout cost and tells the screen
 * whether current resources cover it. A report also clears the screen's sending state and shows
 * the report. ManualRefresh also searches the stored reports for one whose target name matches the
 * screen's kingdom. OnDestroy removes both subscriptions, so it has to run when the screen goes
 * away.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Service;
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.View.WorldMap.Mediators
{
    public class ScoutingScreenMediator : BaseMediator
    {
        ScoutingScreen _ui;

        public ScoutingScreenMediator(ScoutingScreen ui)
        {
            _ui = ui;
            RegisterEvents();
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();
            // Every completed sync re-checks the cost, because resources or the target's info may
            // have changed.
            GameEvents.OnSyncComplete += UpdateScoutCost;
            ScoutingService.RegisterScoutReportListener(OnScouted);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            GameEvents.OnSyncComplete -= UpdateScoutCost;
            ScoutingService.UnRegisterScoutReportListener(OnScouted);
        }

        public void UpdateScoutCost()
        {
            // The reply goes to KingdomInfoReturned, which gets the info for whatever id the
            // screen holds at the moment of this call.
            KingdomInfoService.Request(_ui.TargetKingdomId, KingdomInfoReturned, true);
        }

        void KingdomInfoReturned(string userId, KingdomInfo kingdomInfo)
        {
            int scoutCost = ScoutingService.GetScoutCost(kingdomInfo);
            const int REGION_SIZE = 25;

            // The screen compares the cost with the resources itself; the 25 is passed through
            // unchanged.
            _ui.UpdateCanAffordScout(scoutCost, SettlementService.GetCurrentResources(), REGION_SIZE);
        }

        public void RequestOpponentLocation(string oppId)
        {
            // The reply only moves the world map to the opponent's position; no cost or report is
            // touched.
            KingdomInfoService.Request(oppId, delegate(string userId, KingdomInfo oppInfo)
                                                     {
                                                         _ui.ShowOpponentOnWorldMap(oppInfo.Position);
                                                     }, false);
        }

        /// <summary>
        /// The report is not checked against the screen's target, so every report the service
        /// delivers is shown.
        /// </summary>
        void OnScouted(ScoutReportData report)
        {
            //Cancel spinner
            _ui.SendScoutComplete();

            //Update scout info
            _ui.ScoutInfoUpdated(report);

            //Update cost
            UpdateScoutCost();
        }

        public void ManualRefresh()
        {
            RefreshScoutInfo();
        }

        private void RefreshScoutInfo()
        {
            UpdateScoutCost();
            List<ScoutReportData> reports = ScoutingService.GetScoutReports();
            // With a null or empty list the screen keeps whatever report it already shows, but the
            // cost above is still refreshed.
            if(reports != null && reports.Count > 0)
            {
                ScoutReportData report = null;
                foreach(ScoutReportData potentialReport in reports)
                {
                    // Reports are matched by kingdom name, not id, and the first match in list
                    // order wins.
                    if (potentialReport.TargetName.Equals(_ui.TargetKingdomName))
                    {
                        report = potentialReport;
                        break;
                    }
                }
                if(report != null)
                {
                    _ui.ScoutInfoUpdated(report);
                }
            }
        }

		public void SendScout(string targetKingdomId)
		{
			ScoutingService.SendScout(targetKingdomId);
		}
    }
}
