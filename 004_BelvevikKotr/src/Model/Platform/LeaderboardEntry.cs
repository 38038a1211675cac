namespace Belvevik.Kotr.Model.Platform {
	using System.Collections.Generic;

	/// <summary>
	/// One leaderboard with its rows in position order, the rows by entry id, and the seconds
	/// until it is recomputed (or, while Cooldown is set, until it can be asked again).
	/// </summary>
	public class LeaderboardEntry {
		public LeaderboardEntry(List<RankingRow> rankings, long timeRemaining, bool cooldown) {
			Rankings = rankings;
			TimeRemaining = timeRemaining;
			Cooldown = cooldown;
			RankingDict = new Dictionary<string, RankingRow>();
			foreach (RankingRow row in rankings) {
				RankingDict[row.Id] = row;
			}
		}

		public List<RankingRow> Rankings { get; protected set; }
		public Dictionary<string, RankingRow> RankingDict { get; protected set; }
		/// <summary>
		/// Seconds.
		/// </summary>
		public long TimeRemaining { get; protected set; }
		public bool Cooldown { get; protected set; }
	}
}
