/*
 * Builds a map from row id to RankingRow out of a JSON array of ranking rows.
 */
namespace Belvevik.Kotr.Model.Platform {
	using System.Collections.Generic;
	using Newtonsoft.Json.Linq;
	
	public class TournamentRankings {
		public TournamentRankings(Dictionary<string, RankingRow> rankings) {
			this.Rankings = rankings;
		}
		
		public Dictionary<string, RankingRow>  Rankings { get; protected set; }	

		public static TournamentRankings FromJson(JsonNode json) {
			var rankings = new Dictionary<string, RankingRow>();

            var jsonRankings = json.list;
            foreach(JsonNode jsonRanking in jsonRankings) {
				var rankingRow = RankingRow.FromJson(jsonRanking);
				// Dictionary.Add throws on a repeated key, so each id must appear only once in the
				// array.
				rankings.Add(rankingRow.Id, rankingRow);
			}
		
		    return new TournamentRankings(rankings);
		}
	}
}
