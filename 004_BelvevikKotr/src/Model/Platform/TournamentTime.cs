/*
 * Holds a tournament's schedule as epoch timestamps and works out its current phase and countdown
 * from the KotrContext clock. Each timestamp is added as seconds to the Unix epoch, and the result
 * is passed through DateTimeUtils.ServerToLocalTime. RunningMode picks the phase from RoundStart
 * and Display. TimeRemaining picks the target timestamp for that phase, and
 * TimeRemainingForSorting offsets it so that a plain ascending sort groups tournaments by phase.
 * Each property reads the current time again, so results change between calls.
 */
namespace Belvevik.Kotr.Model.Platform {
	using System;
	using Newtonsoft.Json.Linq;
	using Belvevik.Server.Core.Utils;
	using Belvevik.Kotr.Api;
	using Belvevik.Kotr.Context;
	
	public class TournamentTime {
		public TournamentTime(long announce, long delay, long display, long roundEnd, long roundStart, long? nextRoundStart) {
			Announce = announce;
			Delay = delay;
			Display = display;
			RoundEnd = roundEnd;
			RoundStart = roundStart;
			NextRoundStart = nextRoundStart;
		}
		
		public static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0 ,0, DateTimeKind.Utc);
		
		public TournamentRunningMode RunningMode { 
			// Before RoundStart the tournament is ANNOUNCING, from RoundStart until Display it is
			// RUNNING, and from Display onward it is FINISHED.
			get {
				var utcNow = KotrContext.Instance.DateTimeFactory.UtcNow;
				var roundStartConverted = ConvertLocalTimestamp(RoundStart);
				var displayConverted = ConvertLocalTimestamp(Display);
				var sinceRoundStart = utcNow - roundStartConverted;
				var sinceDisplay = utcNow - displayConverted;
				
				if(sinceRoundStart.TotalMilliseconds >= 0 && sinceDisplay.TotalMilliseconds < 0) {
					return TournamentRunningMode.RUNNING;
				} else if(sinceRoundStart.TotalMilliseconds < 0) {
					return TournamentRunningMode.ANNOUNCING;
				} else  {
					return TournamentRunningMode.FINISHED;
				}
			}
		}
		
		
		protected long Announce { set; private get; }

		public long Delay { get; protected set; }
		public long Display { get; protected set; }
		
		
		protected long RoundEnd { set; private get; }
		public long RoundStart { get; protected set; }
		protected long? NextRoundStart { set; private get; }
		
		
		/// <summary>
		/// The value is added as seconds, not milliseconds, so every stored timestamp is treated as
		/// epoch seconds.
		/// </summary>
		private DateTime ConvertLocalTimestamp(long millis) {
			return DateTimeUtils.ServerToLocalTime(EPOCH.AddSeconds(millis));
		}
		
		
		public long TimeRemaining { 
			get {
				TournamentRunningMode mode = this.RunningMode;
				long timeRemaining = 0;
				// Counts down to RoundStart while announcing, to Display while running and to
				// Delay once finished; the result is negative once the target has passed.
				switch(mode) {
					case TournamentRunningMode.ANNOUNCING:
						timeRemaining = GetMilliSecondsUntil(RoundStart);
						break;
					case TournamentRunningMode.FINISHED:
						timeRemaining = GetMilliSecondsUntil(Delay);
						break;
					case TournamentRunningMode.RUNNING:
					default:
						timeRemaining = GetMilliSecondsUntil(Display);
						break;
				}
				return timeRemaining;
			}
		}
		
		/// <summary>
		/// Value to sort tournaments. Running tournaments come first, announcing ones last.
		/// </summary>
		/// <value>The time remaining for sorting.</value>
		public long TimeRemainingForSorting {
			// With 60,000 ms left, a running tournament yields 60,000 - 5,000,000,000 =
			// -4,999,940,000 and an announcing one 2,000,060,000; finished ones keep the raw
			// value.
			get {
				long time = TimeRemaining;
				TournamentRunningMode mode = this.RunningMode;
				switch (mode) {
				case TournamentRunningMode.ANNOUNCING:
					time += 2000000000;
					break;
				case TournamentRunningMode.RUNNING:
					time -= 5000000000;
					break;
				}
				return time;
			}
		}
		
		private long GetMilliSecondsUntil(long timestamp){
			DateTime utcNow = KotrContext.Instance.DateTimeFactory.UtcNow;
			DateTime roundStartConverted = ConvertLocalTimestamp(timestamp);
			
			// Positive when the timestamp lies in the future; the cast to long drops the
			// fractional milliseconds.
			TimeSpan diff = roundStartConverted - utcNow;
			
			return (long)diff.TotalMilliseconds;
		}

		public static TournamentTime FromJson(JsonNode json) {
			long announceValue = json["announce"].l;
			long delayValue = json["delay"].l;
			long displayValue = json["display"].l;
			long endValue = json["end"].l;
			long startValue = json["start"].l;
			// next_start may be JSON null, which gives a null NextRoundStart; the other five
			// fields are read unconditionally.
			long? nextStartValue = (json["next_start"].type == JTokenType.Null) ? (long?) null : json["next_start"].l;
			
			return new TournamentTime(announceValue, delayValue, displayValue, endValue, startValue, nextStartValue);
		}
	}
}
