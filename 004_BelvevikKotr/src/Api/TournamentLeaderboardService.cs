/*
 * Declares tournament enums and the three handler delegates used by the leaderboard service
 * contract. Each delegate receives its payload and an error flag.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Api
{
    public enum TournamentSegmentType
    {
        GLOBAL,
        BANDING,
        SINGLE
    }

    public enum TournamentRunningMode
    {
        RUNNING,
        FINISHED,
        ANNOUNCING
    }

    public enum TournamentPlacementType
    {
        REGULAR,
        /// <summary>
        /// The trailing comma is allowed; REGULAR is 0 and MILESTONE is 1.
        /// </summary>
        MILESTONE,
    }

    public delegate void TournamentsResponseHandler(Tournaments tournaments, bool error);
    public delegate void TournamentResultsResponseHandler(LeaderboardData tournament, bool error);
    public delegate void TournamentUserRankingsResponseHandler(TournamentRankings rankings, bool error);
}
