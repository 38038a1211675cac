/*
 * Combines kingdom, alliance and battle data for one player or a pair of players. It chains
 * requests on the info services and calls back once every needed part has arrived. All requests
 * pass forceFresh false, so fresh cached entries are used without a server call.
 */
using System;

namespace Belvevik.Kotr.Service
{
	using Model;
	using Model.Info;

	using Context;
	using Events.Server;
	using Server.Api;
    using Utility;

    using Belvevik.Kotr.Api;

    public class InfoAggregratorService : GSService, IInfoAggregatorService
	{ 
        private IInfoService<KingdomInfo> KingdomInfoService;
        private IInfoService<AllianceInfo> AllianceInfoService;

        private BattleService BattleService;

		public InfoAggregratorService(Belvevik.Server.Core.ServerContext context) : base(context) {

            KingdomInfoService = Services.GetService<KingdomInfoService>();
            AllianceInfoService = Services.GetService<AllianceInfoService>();
            BattleService = Services.GetService<BattleService>();
        }

        public void GetAggregatePlayerInfo(string userId, PlayerAggregateCallback callback, bool forceRefresh = false)
        {
            KingdomInfoService.Request(userId, 
                (kid, kinfo) =>
                {
                    // A kingdom with no alliance reports null alliance info and makes no second
                    // request.
                    if (string.IsNullOrEmpty(kinfo.Alliance))
                    {
                        callback(userId, kinfo, null);
                    }
                    else
                    {
                        AllianceInfoService.Request(kinfo.Alliance, (aid, ainfo)
                                =>
                                {
                                    callback(userId, kinfo, ainfo);
                                }
                                , false);
                    }
                }, 
            false);
        }

        /// <summary>
        /// The loser is requested only after the winner's info arrives. An empty id makes Request
        /// return without calling back, so callback then never runs.
        /// </summary>
        public void GetBattleRatings(string winnerId, string loserId, Action<BattleRatingsTuple> callback, bool forceRefresh=false)
        {
            KingdomInfoService.Request(winnerId,
                (wid, winfo) =>
                {
                    KingdomInfoService.Request(loserId, 
                        (lid, linfo) =>
                        {
                            callback(BattleService.GetBattleRating(winfo.BattleRating, linfo.BattleRating));
                        }, false);
                }, false);
        }
    }
}
