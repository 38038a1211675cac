/*
 * Keeps the tournaments from a JSON object both as a map keyed by the object's keys and as a list
 * sorted once at parse time with TournamentComparer. The filters and HasNewTournament check
 * RunningMode against the current clock on every call. Their answers therefore change as time
 * passes, while the list keeps the order it had at parse time.
 */
namespace Belvevik.Kotr.Model.Platform {
	using System;
    using System.Collections.Generic;
	using Newtonsoft.Json.Linq;
	using Belvevik.Kotr.Api;
	
	public class Tournaments {
		public Tournaments(Dictionary<string,Tournament> tournamentsDict, List<Tournament> tournamentList) {
			TournamentsDict = tournamentsDict;
			TournamentList = tournamentList;
		}
		
		public Dictionary<string,Tournament> TournamentsDict { get; protected set; }	
		public List<Tournament> TournamentList { get; protected set; }	
		
		public List<Tournament> GetActiveTournaments() {
			var resultTournament = new List<Tournament>(TournamentList.Count);
			foreach(var item in TournamentList) {
				// Keeps running and announcing tournaments, drops finished ones, and preserves
				// list order.
				if(item.TimeInfo.RunningMode == TournamentRunningMode.RUNNING || item.TimeInfo.RunningMode == TournamentRunningMode.ANNOUNCING) {
					resultTournament.Add(item);
				}	
			}
			return resultTournament;
		}
		
		public List<Tournament> GetTournaments(TournamentRunningMode mode) {
			var resultTournament = new List<Tournament>(TournamentList.Count);
			foreach(var item in TournamentList) {
				if(item.TimeInfo.RunningMode == mode) {
					resultTournament.Add(item);
				}	
			}
			return resultTournament;
		}

		public int TotalSegmentCount {
			get {
				var count = 0;
				foreach(var item in TournamentList) {
					// A tournament parsed without a "segments" field has null Segments and adds nothing.
					if (item.Segments != null) {
						count += item.Segments.Segments.Count;
					}
				}
				return count;
			}
		}
		
		/// <summary>
		/// Reports whether otherTournaments has any running or announcing tournament that this
		/// instance lacks in the same phase, matching by Id through Tournament.Equals.
		/// </summary>
		public bool HasNewTournament(Tournaments otherTournaments) {
			var runningTournaments = GetTournaments(TournamentRunningMode.RUNNING);
			var announcingTournaments = GetTournaments(TournamentRunningMode.ANNOUNCING);
			
			var otherRunningTournaments = otherTournaments.GetTournaments(TournamentRunningMode.RUNNING);
			var otherAnnouncingTournaments = otherTournaments.GetTournaments(TournamentRunningMode.ANNOUNCING);
			
			// More tournaments in a phase on the other side means at least one is new: one running
			// here against two there returns true.
			if (runningTournaments.Count < otherRunningTournaments.Count) {
				return true;
			}
			
			if (announcingTournaments.Count < otherAnnouncingTournaments.Count) {
				return true;
			}
			
			// With equal or smaller counts, each of the other's tournaments must still be found in
			// this instance's list for the same phase.
			foreach (var tournament in otherRunningTournaments) {
				if (!runningTournaments.Contains(tournament)) {
					return true;
				}
			}			
			
			foreach (var tournament in otherAnnouncingTournaments) {
				if (!announcingTournaments.Contains(tournament)) {
					return true;
				}
			}
			
			return false;
		}
		
		public bool ContainsTournament(string id) {
			foreach(var tournament in this.TournamentList) {
				// Matches Tournament.Id, which comes from config_id, not from the dictionary key.
				if (tournament.Id.Equals(id)) {
					return true;
				}
			}
			return false;
		}

		public static Tournaments FromJson(JsonNode json) {
			var jsonKeys = json.keys;
            var tournaments = new Dictionary<string, Tournament>(jsonKeys.Count);
			var tournamentList = new List<Tournament>(jsonKeys.Count);
			
            foreach(string id in jsonKeys) {
				var tournament = Tournament.FromJson(json[id]);
				tournaments.Add(id, tournament);
				tournamentList.Add(tournament);
			}
			
			// The sort uses the time at parsing, and the order is not refreshed afterwards.
			tournamentList.Sort(new TournamentComparer());
			
			return new Tournaments(tournaments, tournamentList);
		}
	}
}
