/*
 * Declares the enums and the contract for leaderboard and tournament queries. Request methods
 * return nothing, and results reach callers through handlers registered per result type. The
 * leaderboard handler delegate is declared here, and the tournament and user-ranking handler
 * delegates live alongside their own enums.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Api
{
    public enum LeaderboardRequestType
    {
        /// <summary>
        /// PLAYER is 0 and ALLIANCE is 1, by declaration order.
        /// </summary>
        PLAYER,
        ALLIANCE
    }

    public enum LeaderboardType
    {
        /// <summary>
        /// BATTLE_RATING is pinned to 0, so the following members take 1 to 5 in order, and
        /// reordering them changes their numbers.
        /// </summary>
        BATTLE_RATING = 0,
        MILITARY,
        ECONOMY,
        KILLS,
        SHRINES_CAPTURED,
        GENERIC
    }

    public enum LeaderboardFilterType
    {
        REALM,
        INSTANCE,
        ALLIANCE
    }

    public delegate void LeaderboardsResponseHandler(LeaderboardData leaderboard, bool error);

    public interface ILeaderboardsService
    {
        void GetUserRankings();
        void GetUserRankings(bool limitToPlayerLevel, LeaderboardFilterType filterType);
        void GetAllianceRankings(List<string> userIds, LeaderboardRequestType type);
        void GetLeaderboard(List<LeaderboardType> typeList, LeaderboardRequestType requestType, LeaderboardFilterType filterType, bool limitToPlayerLevel, int start, int count);
        /// <summary>
        /// Same as the overload above but takes an explicit realm id.
        /// </summary>
        void GetLeaderboard(List<LeaderboardType> typeList, LeaderboardRequestType requestType, string realmId, LeaderboardFilterType filterType, bool limitToPlayerLevel, int start, int count);
        void GetTournaments();
        void GetTournaments(bool includePast);
        void GetTournamentResults(string id, int round, int start, int count);
        void GetTournamentUserRankings(List<string> users, string tournamentId, int round);
        void GetOurTournamentUserRanking(string tournamentId, int round);
        /// <summary>
        /// Each Add method pairs with a Remove method that takes the same delegate type.
        /// </summary>
        void AddUserRankingsReponseHandler(UserRankingsResponseHandler callback);
        void RemoveUserRankingsReponseHandler(UserRankingsResponseHandler callback);
        void AddLeaderboardsReponseHandler(LeaderboardsResponseHandler callback);
        void RemoveLeaderboardsReponseHandler(LeaderboardsResponseHandler callback);
        void AddTournamentResultsResponseHandler(TournamentResultsResponseHandler callback);
        void RemoveTournamentResultsResponseHandler(TournamentResultsResponseHandler callback);
        void AddTournamentResponseHandler(TournamentsResponseHandler callback);
        void RemoveTournamentResponseHandler(TournamentsResponseHandler callback);
        void AddTournamentUserRankingsResponseHandler(TournamentUserRankingsResponseHandler callback);
        void RemoveTournamentUserRankingsResponseHandler(TournamentUserRankingsResponseHandler callback);
        void ClearHandlers();
        void OverrideUrl(string url);
    }
}
