/*
 * Orders tournaments by ascending TimeRemainingForSorting, which reads the current time on every
 * call.
 */
namespace Belvevik.Kotr.Model.Platform {
    using System;
	using System.Collections.Generic;
	
	public class TournamentComparer : IComparer<Tournament> {
		public TournamentComparer() {						
		}
		public int Compare(Tournament x, Tournament y) {
			return x.TimeInfo.TimeRemainingForSorting.CompareTo(y.TimeInfo.TimeRemainingForSorting);
		}		
	}
}
