using System;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model;
using System.Collections.Generic;
using Belvevik.Server.Core.Utils;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.Battles;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// One attack sent or received by the user. The helpers below turn the server start time plus
	/// travel duration into local countdown values.
	/// </summary>
	public class Battle
	{
		internal BType _battleType;

		/// <summary>
		/// Attacker race Id
		/// </summary>
		string _attackerRaceId;
		/// <summary>
		/// Several fields below have setters only, so this class stores them but exposes no getter
		/// for them.
		/// </summary>
		internal string AttackerRaceId {
			set {
				_attackerRaceId = value;
			}
		}
		/// <summary>
		/// Battle object holds the details of an attack on or from the user (This includes all attacks sent or received.)
		/// </summary>
		public string Id { get; internal set; }

		/// <summary>
		/// Id of the user who is attacking.
		/// </summary>
		public string AttackerUserId { get; internal set; }

		/// <summary>
		/// Id of the Defender.
		/// </summary>
		public string DefenderUserId{ get; internal set; }

		/// <summary>
		/// Travel time of the attacker from A to B.
		/// </summary>
		public int AttackerTravelDuration{ get; internal set; }

		/// <summary>
		/// Travel time of the Defender from A to B, for alert notifications i.e. If X = 5 sec then a alert will be raised 5 seconds before the movement gets the defender
		/// </summary>
		public int DefenderWarningDelta{ get; internal set; }

		/// <summary>
		/// object holds the troop details for an battle.
		/// </summary>
		public BattleArmies AttackerArmies{ get; internal set; }

		/// <summary>
		/// Gets or sets the name of the attacker.
		/// </summary>
		/// <value>Attacker's Name.</value>
		public string AttackerName{ get; internal set; }

		/// <summary>
		/// The Name of the defender.
		/// </summary>
		string _defenderName;
		internal string DefenderName{ 
			set {
				_defenderName = value;
			}
		}

		/// <summary>
		/// Corresponding server frame in which this battle is running.
		/// </summary>
		public DateTime ServerStartTime{ get; internal set; }

		/// <summary>
		/// The local start time.
		/// </summary>
		public DateTime LocalStartTime
		{ 
			get {
				return DateTimeUtils.ServerToLocalTime(ServerStartTime);
			}
		}

		/// <summary>
		/// Square coordinates of the position of the attacker.
		/// </summary>
		MapPoint _attackerPosition;
		internal MapPoint AttackerPosition{ 
			set {
				_attackerPosition = value;
			}
		}

		/// <summary>
		/// Indicates whether the defender is attacking or not.
		/// </summary>
		public bool IsAttacker{ get; internal set; }

		/// <summary>
		/// Path of the attacker.
		/// </summary>
		public TravelPath Path{ get; set; }

		/// <summary>
		/// Attacker's level.
		/// </summary>
		int _attackerLevel;
		public int AttackerLevel{ 
			set {
				_attackerLevel = value;
			}
		}

		public int TotalAp{ get; set; }

		public int CurrentAp{ get; set; }
		
		List<string> _targets = new List<string>();
		/// <summary>
		/// Assigning replaces the whole list. Before any assignment it is an empty list, never
		/// null.
		/// </summary>
		public List<string> Targets{ 
			set {
				_targets = value;
			}
		}

		int _incomingAttackState;
		public int IncomingAttackState {
			set {
				_incomingAttackState = value;
			}
		}

		public int AttackerCommanderId {get;set;}
		public int AttackerCommanderLevel {get;set;}

		/// <summary>
		/// RAID, PVE and RESOURCE_TILE map to their names. Any other value, including an unassigned
		/// default, gives "UNKNOWN".
		/// </summary>
		public string BattleType
		{
			get
			{
				switch(_battleType)
				{
				case BType.RAID:
					return "RAID";
				case BType.PVE:
					return "PVE";
				case BType.RESOURCE_TILE:
					return "RESOURCE_TILE";
				}

				return "UNKNOWN";
			}
		}

		#region Helpers

		/// <summary>
		/// Milliseconds until engagement, clamped at zero. With 90 s of travel left it returns
		/// 90000, and after engagement it returns 0.
		/// </summary>
		public long TravelTimeRemaining
		{
			get {
				var timeUntil = LocalEngagementTime - KotrContext.Instance.DateTimeFactory.UtcNow;
				return (long)Math.Max(0, timeUntil.TotalMilliseconds);
			}
		}

		/// <summary>
		/// Fraction of the trip done, clamped to the range 0 to 1. Example: 300 s of travel, 60 s
		/// after start gives 60 / 300 = 0.2. A time before the start gives 0.
		/// </summary>
		public float TravelProgress
		{
			get
			{
				var end = LocalEngagementTime;
				var elapsed = KotrContext.Instance.DateTimeFactory.UtcNow - LocalStartTime;
				var duration = end - LocalStartTime;
				var progress = (float)elapsed.Ticks / (float)duration.Ticks;
				if (progress <= 0f) return 0f;
				if (progress >= 1f) return 1f;
				return progress;
			}
		}

		/// <summary>
		/// Start plus travel duration. Starting at 10:00:00 with AttackerTravelDuration 300 gives
		/// 10:05:00.
		/// </summary>
		public DateTime LocalEngagementTime
		{
			get
			{
				return LocalStartTime + TimeSpan.FromSeconds(AttackerTravelDuration);
			}
		}

		/// <summary>
		/// Engagement minus the warning delta. An engagement at 10:05:00 with DefenderWarningDelta
		/// 30 gives 10:04:30.
		/// </summary>
		public DateTime LocalDetectTime
		{
			get
			{
				return LocalEngagementTime - TimeSpan.FromSeconds(DefenderWarningDelta);
			}
		}

		public bool Detected
		{
			get
			{
				// Becomes true at the detect time itself and stays true from then on.
				return LocalDetectTime.Ticks <= KotrContext.Instance.DateTimeFactory.UtcNow.Ticks;
			}
		}

		/// <summary>
		/// Unlike TravelTimeRemaining, this is not clamped, so it goes negative once engagement has
		/// passed.
		/// </summary>
		public long TimeUntilAttack
		{
			get { return (long)(LocalEngagementTime - KotrContext.Instance.DateTimeFactory.UtcNow).TotalMilliseconds; }
		}

		#endregion
	}

}
