/*
 * Converts a JSON array of segment objects into a list of TournamentSegment in array order,
 * passing every element to the parser with no null check.
 */
namespace Belvevik.Kotr.Model.Platform {
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json.Linq;
	
	public class TournamentSegments {
		public TournamentSegments(List<TournamentSegment> segments) {
			Segments = segments;
		}
		
		public List<TournamentSegment> Segments { get; protected set; }	

		public static TournamentSegments FromJson(JsonNode json) {
			var segmentsJson = json.list;
			var segments = new List<TournamentSegment>(segmentsJson.Count);
            for (int i = 0; i < segmentsJson.Count; i++) {
                // Each element is cast to JsonNode and parsed with TournamentSegment.FromJson.
                var rewardArray = (JsonNode) segmentsJson[i];
                segments.Add(TournamentSegment.FromJson(rewardArray));				
			}

			return new TournamentSegments(segments);
		}
	}
}
