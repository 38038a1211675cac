/*
 * Plain holder grouping a leaderboard, its tournament and a leaderboard request type.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.Api
{
    public class LeaderboardData
    {
        public Leaderboard Leaderboard;
        public Belvevik.Kotr.Model.Platform.Tournament tournament;
        public LeaderboardRequestType requestType;
    }
}
