/*
 * Mediator for the player info screen that shows level, XP, battle rating and military might. The
 * constructor calls RegisterEvents, which subscribes to battle and kingdom events, pushes the
 * current values and asks the leaderboard service for the user's rankings. The two rating fields
 * stay null until a rankings response for this user arrives; each later update resends them along
 * with fresh XP from SettlementService. OnDestroy removes every handler that RegisterEvents added.
 */
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
    public class PlayerInfoMediator : BaseMediator
    {

        private IPlayerInfoUI _playerInfoScreen;

        /// <summary>
        /// Null means no ranking has been received yet; the value is passed to the UI as it is.
        /// </summary>
        private long? _battleRatingValue;
        private long? _militaryMightValue;

        public PlayerInfoMediator(IPlayerInfoUI screen)
        {
            _playerInfoScreen = screen;
            RegisterEvents();
        }
       
        public override void RegisterEvents()
        {
            base.RegisterEvents();
            BattleEvents.OnBattleReportsReceived += OnBattleUpdateHandler;
			BattleEvents.OnBattleComplete += BattleComplete;
			KingdomEvents.OnKingdomUpdated += KingdomUpdated;

            UpdateValues();

            LeaderboardsService.AddUserRankingsReponseHandler(OnUserRankingsUpdate);
            // The handler is added before the request is sent, so the response cannot arrive
            // before there is a handler to receive it.
            LeaderboardsService.GetUserRankings();
        }
		private void BattleComplete(Notification note)
		{
			OnBattleUpdateHandler();
		}

        /// <summary>
        /// After a battle the rankings are requested again and the screen is redrawn straight away
        /// with the cached ratings; the response updates them later.
        /// </summary>
        private void OnBattleUpdateHandler()
        {
            LeaderboardsService.GetUserRankings();

            UpdateValues();
        }

        /// <summary>
        /// Ignores errors and requests other than PLAYER requests. It takes each rating from the
        /// first entry only, and only when that entry's id is this user's id; the screen is redrawn
        /// only if at least one rating changed.
        /// </summary>
        private void OnUserRankingsUpdate(UserRanking userRanking, bool error)
        {
            if (!error && userRanking.RequestType == LeaderboardRequestType.PLAYER)
            {
                bool update = false;
                if (userRanking.HasMilitary && SettlementService.GetUserId() == userRanking.Military[0].Id)
                {
                    _militaryMightValue = (long) userRanking.Military[0].Score;
                    update = true;
                }

                if (userRanking.HasBattleRating && SettlementService.GetUserId() == userRanking.BattleRating[0].Id)
                {
                    _battleRatingValue = (long) userRanking.BattleRating[0].Score;
                    update = true;
                }

                if (update)
                {
                    UpdateValues();
                }
            }
        }   

        public override void OnDestroy()
        {
            base.OnDestroy();

            LeaderboardsService.RemoveUserRankingsReponseHandler(OnUserRankingsUpdate);
            BattleEvents.OnBattleReportsReceived -= OnBattleUpdateHandler;
			BattleEvents.OnBattleComplete -= BattleComplete;
			KingdomEvents.OnKingdomUpdated -= KingdomUpdated;
        }

        public void InitialUpdate()
        {
            UpdateValues();
        }

        private void UpdateValues()
        {
            _playerInfoScreen.UpdateAllValues(SettlementService.GetLevel(),
                                SettlementService.GetTotalXP(), 
                                SettlementService.GetLevelXPStart(), 
                                SettlementService.GetLevelXPEnd(), 
							_battleRatingValue,
							_militaryMightValue);
				
        }

		/// <summary>
		/// A kingdom update changes only the XP display; the ratings are left as they are.
		/// </summary>
		private void KingdomUpdated()
		{
			_playerInfoScreen.UpdateXP(SettlementService.GetLevel(),
				SettlementService.GetTotalXP(), 
				SettlementService.GetLevelXPStart(), 
				SettlementService.GetLevelXPEnd());

		}
    }

}
