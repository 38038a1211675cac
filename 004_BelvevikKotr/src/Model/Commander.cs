/*
 * Holds one commander's state and works out timing and troop figures from it. Travel values add
 * the travel seconds to DeploymentData's local start time and measure against the context clock.
 * Healing values convert the server heal start and finish times to local time. Troop figures sum
 * Count and Injured over Army.TroopSlots. NearestTravelingPoint turns journey completion into an
 * index on the deployment path.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model {
    public class Commander {
        private long _battleWins;

        public Commander() {
            KillStreak = new HashSet<string>();
        }

        public int Id { get; internal set; }
		public int Exp { get; internal set; }

		public long BattleWins { get { return _battleWins; } }

		public Army Army { get; internal set; }

		public CommanderState State { get; internal set; }

		public DeploymentData DeploymentData { get; internal set; }
		
		public HashSet<string> KillStreak { get; internal set; }
		
		public bool IsKillStreakInsured { get; internal set; }

        public ConquerableTileData ConquerableTile { get; internal set; }

		public bool IsInjured { get; internal set; }
		public bool IsHealing { get; internal set; }

		public DateTime HealTimeStartServer { get; internal set; }
		public DateTime HealTimeFinishServer { get; internal set; }

		public CommanderHealingCost HealingCost { get; internal set; }
		public CommanderLevelupCost LevelupCost { get; internal set; }

		public TimeSpan TravelTimeRemaining { 
			get {
				// Arrival time minus now, clamped to zero once the arrival time has passed.
				TimeSpan ts = (DeploymentData.TravelStartLocal + TimeSpan.FromSeconds(DeploymentData.TravelTime)) - KotrContext.Instance.DateTimeFactory.UtcNow;
				return ts.Ticks > 0 ? ts : TimeSpan.FromMilliseconds( 0 );
			}
		}

		public DateTime ArriveTimeLocal {
			get {
				return DeploymentData.TravelStartLocal + TimeSpan.FromSeconds(DeploymentData.TravelTime);
			}
		}

      	public long JourneyTimeLeft { 
			get {
				TimeSpan ts = (DeploymentData.TravelStartLocal + TimeSpan.FromSeconds(DeploymentData.TravelTime)) - KotrContext.Instance.DateTimeFactory.UtcNow;
				// Uses the same arrival time as TravelTimeRemaining, returned as whole
				// milliseconds and never below 0.
				return (long) Math.Max (0, ts.TotalMilliseconds);
			}
		}

		public float JourneyCompletion { 
			get {
				long totalMilliseconds;
				{
					TimeSpan tt = TimeSpan.FromSeconds(DeploymentData.TravelTime);
					totalMilliseconds = (long) tt.TotalMilliseconds;
				}
				float completion = 0;
			
				if(totalMilliseconds > 0) {
					// The share of the trip already done. A 100 second trip with 25 seconds left
					// gives 1 - 25000/100000 = 0.75. A zero travel time leaves 0.
					completion = Utils.Clamp01 (1 - (float)JourneyTimeLeft / (float)totalMilliseconds);
				}
			
				return completion;
			}
		}

		public int TotalUnits{
			get{
				int totalTroops = 0;
				foreach (var slot in Army.TroopSlots) {
					totalTroops += slot.Count;
				}
				return totalTroops;
			}
		}

		public bool IsOutOfAction {
			get { 
				var totalTroops = 0;
				var totalInjured = 0.0f;
				foreach (var slot in Army.TroopSlots) {
					totalTroops += slot.Count;
					totalInjured += slot.Injured;
				}
				// An empty army is not out of action. Otherwise the commander is out of action
				// only when every counted troop is injured.
				if (totalTroops == 0) {
					return false;
				}
				return totalTroops == totalInjured;
			}
		}

		public float InjuredPercentage { 
			get {
				var totalTroops = 0;
				var totalInjured = 0.0f;
				foreach (var slot in Army.TroopSlots) {
					totalTroops += slot.Count;
					totalInjured += slot.Injured;
				}
				if (totalTroops == 0) {
					return 0.0f;
				}
				// A fraction from 0 upward: 10 injured of 40 gives 0.25.
				return totalInjured / totalTroops;
			}
		}

        public float HealingCompletion {
            get {
				// This is the elapsed share of the heal time. A
				// TotalHealTime of 0 divides by zero before Clamp01 is applied.
				return Utils.Clamp01(1 - (float)(HealTimeFinishLocal - KotrContext.Instance.DateTimeFactory.UtcNow).TotalMilliseconds / (float)TotalHealTime);
			}
        }

		public long HealingTimeLeft { 
			get { 
				// The heal time left in milliseconds, which is 0 once the finish has passed.
				return (long)Math.Max( (HealTimeFinishLocal - KotrContext.Instance.DateTimeFactory.UtcNow).TotalMilliseconds, 0 ); 
			}
		}

        public long TotalHealTime {
            get { 
				// The heal duration in milliseconds. A finish before the start gives 0.
				return (long)Math.Max( (HealTimeFinishLocal - HealTimeStartLocal).TotalMilliseconds, 0 ); 
			}
        }

		public DateTime HealTimeStartLocal {
			get {
				return DateTimeUtils.ServerToLocalTime(HealTimeStartServer);
			}
		}

		public DateTime HealTimeFinishLocal {
			get {
				return DateTimeUtils.ServerToLocalTime(HealTimeFinishServer);
			}
		}
		/// <summary>
		/// Returns null when there is no deployment data or no path. The index is (path length
		/// minus one) times completion, truncated. A returning commander uses 1 minus completion.
		/// With 11 points and completion 0.75, an outbound commander is at index 7 and a returning
		/// one at index 2.
		/// </summary>
		public MapPoint NearestTravelingPoint() {
			if (DeploymentData != null && DeploymentData.Path != null) {
				var size = DeploymentData.Path.Points.Count;
				var percent = JourneyCompletion;
				if (State == CommanderState.RETURNING) {
					percent = 1 - percent;
				}
				var index = Math.Min(size - 1, Math.Max(0, (int)((size - 1) * percent)));
				return DeploymentData.Path.Points[index];
			}
			return null;
		}

		public override bool Equals(object obj) {
			if (obj == null || GetType() != obj.GetType()) {
				return false;
			}

			var compareObj = (Commander)obj;
			// DeploymentData is compared only when this commander's DeploymentData is non-null.
			// After that the checks are Id, BattleWins, Exp, State and Army.
			if (DeploymentData != null ) {
				if (!DeploymentData.Equals(compareObj.DeploymentData)) {
					return false;
				}
			}

			if(Id != compareObj.Id)
				return false;

			if(BattleWins != compareObj.BattleWins)
				return false;

			if(Exp != compareObj.Exp)
				return false;

			if(State != compareObj.State)
				return false;

			if(!Army.Equals(compareObj.Army))
				return false;

			return true;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
    }
}
