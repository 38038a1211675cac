/*
 * Parses a leaderboard response into a map from lowercase leaderboard name to its rows, and
 * exposes typed accessors over that map. FromJson builds the map and picks the request type. The
 * accessors rebuild each key from a LeaderboardType name, so BATTLE_RATING looks up
 * "battle_rating".
 */
using System.Collections.Generic;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model.Platform
{
    public class UserRanking
    {
        public UserRanking(Dictionary<string, List<RankingRow>> rankings, LeaderboardRequestType rtype)
        {
            Rankings = rankings;
            RequestType = rtype;
        }

        public Dictionary<string, List<RankingRow>> Rankings { get; protected set; }

        public LeaderboardRequestType RequestType { get; protected set; }

        /// <summary>
        /// Throws KeyNotFoundException when the response held no such leaderboard, so check
        /// HasBattleRating first.
        /// </summary>
        public List<RankingRow> BattleRating
        => Rankings[LeaderboardType.BATTLE_RATING.ToString().ToLowerInvariant()];

        /// <summary>
        /// True only when the key exists and its list has at least one row.
        /// </summary>
        public bool HasBattleRating
        => Rankings.ContainsKey(LeaderboardType.BATTLE_RATING.ToString().ToLowerInvariant()) &&
           Rankings[LeaderboardType.BATTLE_RATING.ToString().ToLowerInvariant()].Count > 0;

        public List<RankingRow> Military
        => Rankings[LeaderboardType.MILITARY.ToString().ToLowerInvariant()];

        public bool HasMilitary
        => Rankings.ContainsKey(LeaderboardType.MILITARY.ToString().ToLowerInvariant()) &&
           Rankings[LeaderboardType.MILITARY.ToString().ToLowerInvariant()].Count > 0;

        /// <summary>
        /// Economy and Kills have no Has guard, so they throw if the key is missing.
        /// </summary>
        public List<RankingRow> Economy
        => Rankings[LeaderboardType.ECONOMY.ToString().ToLowerInvariant()];

        public List<RankingRow> Kills
        => Rankings[LeaderboardType.KILLS.ToString().ToLowerInvariant()];

        public static UserRanking FromJson(JsonNode json)
        {
            var type = json.GetField("type").str;
            var requestType = LeaderboardRequestType.PLAYER;

            // Any type other than exactly "player" yields ALLIANCE, and so does a missing value.
            if (!"player".Equals(type))
            {
                requestType = LeaderboardRequestType.ALLIANCE;
            }

            var rankings = new Dictionary<string, List<RankingRow>>();

            foreach (JsonNode node in json.GetField("ranking").list)
            {
                var leaderboard = new List<RankingRow>();

                foreach (JsonNode subnode in node.GetField("entries").list)
                {
                    leaderboard.Add(RankingRow.FromJson(subnode));
                }

                // Dictionary.Add throws if two rankings share a name.
                rankings.Add(node["name"].str, leaderboard);
            }

            return new UserRanking(rankings, requestType);
        }
    }
}
