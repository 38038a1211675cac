/*
 * Keeps a status display in step with incoming attacks, shield time and tournament data. Periodic
 * updates and battle-complete events refresh the attack list, while periodic and manual refreshes
 * update the shield. Tournament data requested by RefreshTournamentData arrives through the
 * handler registered here, and every handler added in RegisterEvents is removed again in
 * OnDestroy.
 */
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.View.Shared.Mediators
{
    public class StatusDisplayHolderMediator : BaseMediator
    {
        private StatusDisplayHolder _ui;

        public StatusDisplayHolderMediator (StatusDisplayHolder ui)
        {
            _ui = ui;
            RegisterEvents();
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();

            BattleEvents.OnBattleComplete += OnBattleCompleteNotification;

            // Without a leaderboards service no tournament handler is added, and OnDestroy skips
            // the removal to match.
            if (LeaderboardsService != null)
            {
                LeaderboardsService.AddTournamentResponseHandler(OnGetTournamentsUpdate);
            }
        }

        public override void OnDestroy()
        {
            if (LeaderboardsService != null)
            {
                LeaderboardsService.RemoveTournamentResponseHandler(OnGetTournamentsUpdate);
            }

            base.OnDestroy();
            BattleEvents.OnBattleComplete -= OnBattleCompleteNotification;
        }

        public override void PeriodicUpdate()
        {
            base.PeriodicUpdate();
            _ui.UpdateIncomingBattles(BattleService.GetDetectedIncomingAttacks());
            UpdateShieldTime();
        }
	
		private void OnBattleCompleteNotification (Notification note)
		{
			_ui.UpdateIncomingBattles (BattleService.GetDetectedIncomingAttacks());
		}

        public void ManualRefresh()
        {
            UpdateShieldTime();
        }

        private void UpdateShieldTime ()
        {
            if (SettlementService != null)
            {
                // When the settlement is not shielded, the timer is hidden without updating its
                // value; with no settlement service, the display is left unchanged.
                if (SettlementService.Shielded())
                {
                    _ui.ShowShieldTime(true);
                    _ui.UpdateShieldTime(SettlementService.ShieldTimeLeft());
                }
                else
                {
                    _ui.ShowShieldTime(false);
                }
            }
        }
		
		private void OnGetTournamentsUpdate (Model.Platform.Tournaments tournaments, bool error)
		{
			_ui.OnTournamentsUpdate (tournaments);
		}

		/// <summary>
		/// Results come back asynchronously through OnGetTournamentsUpdate.
		/// </summary>
		public void RefreshTournamentData ()
		{
			LeaderboardsService.GetTournaments();
		}
	}
}
