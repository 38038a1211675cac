/*
 * Declares a service that gathers kingdom and alliance info for one player into a single callback,
 * and fetches battle ratings for a winner and loser pair, each with an optional refresh flag.
 */
using System;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Controller;

namespace Belvevik.Kotr.Api
{
    public delegate void PlayerAggregateCallback(string userId, KingdomInfo kinfo, AllianceInfo ainfo);
        
    public interface IInfoAggregatorService
    {
        void GetAggregatePlayerInfo(string userId, PlayerAggregateCallback callback, bool forceRefresh = false);
        void GetBattleRatings(string winnerId, string loserId, Action<BattleRatingsTuple> callback, bool forceRefresh = false);
    }
}
