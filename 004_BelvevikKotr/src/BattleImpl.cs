/*
 * Wraps a Battle model with read-only accessors so callers can query an incoming attack. Most
 * methods return one Battle field unchanged. Two values are derived: whether the attacker is still
 * travelling, and how much of its AP remains. The constructor also keeps a map location next to
 * the battle.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr
{
    public class BattleImpl
    {
		private readonly Battle _battle;
		private readonly MapPoint _location;

		public BattleImpl (Battle battle, MapPoint location)
        {
			_battle = battle;
			_location = location;
        }

		public string Id ()
		{
			return _battle.Id;
		}

		public string GetAttackerName ()
		{
			return _battle.AttackerName;
		}

		public string GetAttackerUserId ()
		{
			return _battle.AttackerUserId;
		}

        public float PercrentageTravelComplete()
        {
			return _battle.TravelProgress;
        }

		public string BattleType() {
			return _battle.BattleType;
		}

		public bool IsTravelling ()
		{
			// TravelProgress runs up to 1.0, so any value below it counts as still travelling; at
			// exactly 1.0 or above the attack has arrived.
			return (PercrentageTravelComplete () < 1.0f);
		}

		public bool IsDetected ()
		{
			return _battle.Detected;
		}
		
		public long GetTravelTimeRemaining ()
		{
			return _battle.TravelTimeRemaining;
		}

		public float GetTravelProgress ()
		{
			return _battle.TravelProgress;
		}
		
		public long GetTimeTillAttack ()
		{
			return _battle.TimeUntilAttack;
		}

		public TravelPath GetPathToDefender ()
		{
			return _battle.Path;
		}

		public int GetTotalAp ()
		{
			return _battle.TotalAp;
		}
		
		public int GetCurrentAp ()
		{
			return _battle.CurrentAp;
		}

		public float GetAttackerApPercentage() 
		{
			// A zero TotalAp would make the division below meaningless, so it is asserted before
			// dividing.
			Utils.Assert (GetTotalAp () > 0);
			// Float division of current AP by total AP, e.g. 30 of 120 gives 0.25.
			return (float)GetCurrentAp () / (float)GetTotalAp ();
		}
		
		public int GetAttackerCommanderId ()
		{
			return _battle.AttackerCommanderId;
		}
		
		public int GetAttackerCommanderLevel ()
		{
			return _battle.AttackerCommanderLevel;
		}
	}
}
