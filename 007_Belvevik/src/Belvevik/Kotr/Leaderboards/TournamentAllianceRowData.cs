namespace Belvevik.Kotr.Leaderboards
{
    /// <summary>
    /// Row data specific to the alliance row. Contains all the LeaderboardRowData attributes
    /// plus tournament display attributes.
    /// </summary>
    public class TournamentAllianceRowData : LeaderboardRowData
    {
        public LeaderboardsScreen.OnViewMembersPressedDelegate viewMembersCallback;
        public bool gotAllianceInfo;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public TournamentAllianceRowData()
        {
            // These defaults keep the members button inactive until a caller supplies both the
            // callback and the flag.
            viewMembersCallback = null;
            gotAllianceInfo = false;
        }
    }
}
