namespace Belvevik.Kotr.Model.Platform {
	using System.Collections.Generic;

	/// <summary>
	/// The leaderboards of one reply, keyed by their name (the lower-case LeaderboardType).
	/// </summary>
	public class Leaderboard {
		public Leaderboard() {
			LeaderboardEntries = new Dictionary<string, LeaderboardEntry>();
		}

		public Dictionary<string, LeaderboardEntry> LeaderboardEntries { get; protected set; }

		/// <summary>
		/// Reads the "ranking" list; each board has a "name", its "entries" (rows as
		/// RankingRow.FromJson reads them), and optionally "time_remaining" in seconds and
		/// "cooldown" (both default to 0 and false).
		/// </summary>
		public static Leaderboard FromJson(JsonNode json) {
			var leaderboard = new Leaderboard();
			foreach (JsonNode boardJson in json.GetField("ranking").list) {
				var rows = new List<RankingRow>();
				foreach (JsonNode rowJson in boardJson.GetField("entries").list) {
					rows.Add(RankingRow.FromJson(rowJson));
				}
				long timeRemaining = boardJson.HasFieldValue("time_remaining") ? boardJson["time_remaining"].l : 0;
				bool cooldown = boardJson.HasFieldValue("cooldown") && boardJson["cooldown"].b;
				string name = boardJson["name"].str;
				leaderboard.LeaderboardEntries[name] = new LeaderboardEntry(rows, timeRemaining, cooldown);
			}
			return leaderboard;
		}
	}
}
