/*
 * Describes one tournament as read from JSON: its schedule, display texts, leaderboard source,
 * segments and optional result rows. FromJson hands the nested parts to the TournamentTime,
 * TournamentSegments and RankingRow parsers. Equality and hashing both use only Id, so collections
 * treat two instances with the same config_id as the same tournament.
 */
namespace Belvevik.Kotr.Model.Platform {
	using System;
	using System.Collections.Generic;
	using Belvevik.Server.Core.Utils;
	using Belvevik.Kotr.Api;	
	using Newtonsoft.Json.Linq;

	public class Tournament {
		public Tournament(TournamentTime timeInfo, string name, string leaderboardName, string icon, LeaderboardRequestType requestType, string id, string description, string longDescription, TournamentPlacementType placementType, TournamentSegments segments,List<RankingRow> results) {
			Id = id;
			TimeInfo = timeInfo;
			Name = name;
			LeaderboardName = leaderboardName;
			Icon = icon;
			LeaderboardRequestType = requestType;
			Description = description;
			LongDescription = longDescription;
			Segments = segments;
			Results = results;
			PlacementType = placementType;
		}
	
		public TournamentTime TimeInfo { get; protected set; }		
		public string Id { get; protected set; }		
		public string Name { get; protected set; }		

		/// <summary>
		/// The setter stores the value in this private field, and no getter exposes it.
		/// </summary>
		private string leaderboardName;
		protected string LeaderboardName { set { leaderboardName = value; } }
		
		public string Icon { get; protected set; }
		public LeaderboardRequestType LeaderboardRequestType { get; protected set; }
		public string Description { get; protected set; }
		public string LongDescription { get; protected set; }
		public TournamentPlacementType PlacementType { get; protected set; }
		public TournamentSegments Segments { get; protected set; }
		public List<RankingRow> Results { get; protected set; }

		public override bool Equals(System.Object obj) {
			if (obj == null || GetType () != obj.GetType ()) {
				return false;
			}
			var item = (Tournament)obj;
			// Instances of the same exact type with equal Id are equal, whatever their schedule or
			// results.
			return item.Id.Equals (this.Id);
		}

		public override int GetHashCode() {
			// Hashes Id only, to stay consistent with Equals.
			return Id.GetHashCode();
        }
		
		public static Tournament FromJson(JsonNode json, JsonNode resultsJson = null) {
			TournamentTime time = TournamentTime.FromJson(json["schedule"]);
			
			string name = json["name"].str;
			string source = json["source"].str;
			// source is colon-separated: index 0 is the leaderboard name and index 2 the request
			// type, so kills:x:player gives name kills and type player.
			string[] sourceSplitted = source.Split(':');
			string leaderboardName = sourceSplitted[0];
			string requestType = sourceSplitted[2];
			string leaderboardIcon = string.Empty;
			leaderboardIcon = json["icon"].str;
			// Any value other than "player" is treated as an alliance leaderboard.
			LeaderboardRequestType leaderboardRequestType = requestType.Equals("player") ? LeaderboardRequestType.PLAYER: LeaderboardRequestType.ALLIANCE;
						
			string id = json["config_id"].str;
			string description = json["desc"].str;
			string longDescription = json["desc_long"].str;
			
			// The integer is cast directly to TournamentPlacementType when the object is built.
			int placement = json["placement_type"].i;
			
            // Segments is null when the field is absent.
            TournamentSegments segments =  json.HasField("segments") ?  TournamentSegments.FromJson(json["segments"]) : null;
			
			
			// Results stay an empty list when resultsJson is null or has no entries.
			List<RankingRow> rows = new List<RankingRow>();
			if (resultsJson != null) {
				var resultsList = resultsJson.list;
				rows.Capacity = resultsList.Count;
				
				if (resultsList.Count > 0) {
					foreach(JsonNode row in resultsList) {
						// Null entries are logged and skipped, so Results can be shorter than the
						// JSON array.
						if(row.type == JsonNode.Type.NULL) {
							LogUtils.LogDebug("ranking row is empty");
						} else {
							rows.Add(RankingRow.FromJson(row));
						}
					}
				}
			}

            return new Tournament(time, name, leaderboardName, leaderboardIcon, leaderboardRequestType, id, description, longDescription, (TournamentPlacementType)placement, segments, rows);
        }
	}
}
