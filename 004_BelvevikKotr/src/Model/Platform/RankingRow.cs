/*
 * Parses one leaderboard row from JSON into position, rank, delta, score and id.
 */
namespace Belvevik.Kotr.Model.Platform {
	using Newtonsoft.Json.Linq;

	public class RankingRow {
		public RankingRow(int position, int rank, int delta, double score, string id) {
			Delta = delta;
			Position = position;
			Score = score;
			Id = id;
			Rank = rank;
		}
		
		public int Position { get; protected set; }	
		public int Rank { get; protected set; }	
		public int Delta { get; protected set; }	
		public double Score { get; protected set; }	
		public string Id { get; protected set; }

		public static RankingRow FromJson(JsonNode json) {
			int deltaValue = json.GetField("delta").i;
			int posValue = json.GetField("position").i;
			// rank is optional and defaults to 0; delta, position, score and id are read
			// unconditionally.
			int rankValue = (json.HasField("rank")) ?  json.GetField("rank").i : 0;
			double scoreValue = json.GetField("score").d;
			string idValue = json.GetField("id").str;
			
			// Delta is stored with its sign flipped: a JSON delta of 3 becomes -3.
			return new RankingRow(posValue, rankValue, -deltaValue, scoreValue, idValue);
		}
	}
}
