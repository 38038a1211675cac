using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Configuration for universal constants
	/// </summary>
	[Serializable]
	public class Config
	{
		private int _minTravelTime;
		private float _distanceGoldCost;
		private int _wallsAp;
		private ShieldConfig _shieldConfig;

		public Config()
		{
			QueueSlotCosts = new List<int>();
		}

		/// <summary>
		/// The number of milliseconds for one build point.
		/// </summary>
		/// <value>The ms per build point.</value>
		public int MsPerBuildPoint
		{
			get;
			internal set;
		}

		/// <summary>
		/// The number of items that a mining facility produces. Applies to lumbermill/mines/farms.
		/// </summary>
		/// <value>The items per hour.</value>
		public float ItemsPerHour
		{
			get;
			internal set;
		}

		/// <summary>
		/// Conversion rate from travel speed to time it takes to travel in miliseconds.
		/// </summary>
		/// <value>The travel metric.</value>
		public float TravelMetric
		{
			get;
			internal set;
		}

		/// <summary>
		/// Max travel time in seconds.
		/// Server side this represents max travel distance in meters
		/// The client calculates this based on map resolution
		/// </summary>
		/// <value>The path max.</value>
		public int MaxTravelDistance
		{
			get;
			internal set;
		}

		internal int MinTravelTime
		{
			set { _minTravelTime = value; }
		}

		/// <summary>
		/// Gets or sets the speedup configurations.
		/// </summary>
		/// <value>The speedup config.</value>
		public SpeedupConfig SpeedupConfig
		{
			get;
			internal set;
		}
		/// <summary>
		/// The percentage of the tile radius that the outer district (farthest away from base) starts at.
		/// </summary>
		/// <value>The watch tower radius ratio0.</value>
		public float WatchTowerRadiusRatio0
		{
			get;
			internal set;
		}
		/// <summary>
		/// The percentage of the tile radius that the inner district (closest to base) starts at.
		/// </summary>
		/// <value>The watch tower radius ratio1.</value>
		public float WatchTowerRadiusRatio1
		{
			get;
			internal set;
		}

		/// <summary>
		/// Config providing the maximum level of training camps.
		/// </summary>
		/// <value>The max recruiters.</value>
		public int MaxRecruiters
		{
			get;
			internal set;
		}

		/// <summary>
		/// Config providing the maximum level of academies.
		/// </summary>
		/// <value>The max researchers.</value>
		public int MaxResearchers
		{
			get;
			internal set;
		}

		/// <summary>
		/// Config providing the maximum level of architect.
		/// </summary>
		/// <value>The max builders.</value>
		public int MaxBuilders
		{
			get;
			internal set;
		}

		/// <summary>
		/// costs for index+1 queue slot. index 2 is cost for 3 slots.
		/// </summary>
		/// <value>The costs.</value>
		public List<int> QueueSlotCosts
		{
			get;
			internal set;
		}

		/// <summary>
		/// coins/mile for use of instant travel
		/// </summary>
		/// <value>The distance gold cost.</value>
		internal float DistanceGoldCost
		{
			set { _distanceGoldCost = value; }
		}

		public int PaymentTimeLimit
		{
			get;
			internal set;
		}

		/// <summary>
		/// AP for foundation walls.
		/// </summary>
		/// <value>The walls attack.</value>
		internal int WallsAp
		{
			set { _wallsAp = value; }
		}

		/// <summary>
		/// AT for foundation walls.
		/// </summary>
		/// <value>The walls attack.</value>
		public int WallsAttack
		{
			get;
			internal set;
		}

		/// <summary>
		/// HP for foundation walls.
		/// </summary>
		/// <value>The walls hp.</value>
		public int WallsHp
		{
			get;
			internal set;
		}

		/// <summary>
		/// How much of the vault can be stolen (percentage).
		/// </summary>
		/// <value>The vault pct.</value>
		public float VaultPct
		{
			get;
			internal set;
		}

		/// <summary>
		/// The minutes between moveKingdom requests for a single user
		/// </summary>
		/// <value>The move cooldown minutes.</value>
		public int MoveCooldownMinutes
		{
			get;
			internal set;
		}

		/// <summary>
		/// The minutes between JoinAlliance requests for a single user
		/// </summary>
		/// <value>The join alliance cooldown minutes.</value>
		public int JoinAllianceCooldownMinutes
		{
			get;
			internal set;
		}

		/// <summary>
		/// The minutes between RejoinAlliance after left/kick requests for a single user
		/// </summary>
		/// <value>The re-join alliance cooldown minutes.</value>
		public int RejoinAllianceCooldownMinutes
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets the ranked alliance configuration.
		/// </summary>
		/// <value>The ranked alliance config.</value>
		public AllianceConfig AllianceConfig
		{
			get;
			internal set;
		}

		internal ShieldConfig ShieldConfig
		{
			set { _shieldConfig = value; }
		}

		/// <summary>
		/// Gets the cross realm attack bonus.
		/// </summary>
		/// <value>The cross realm attack bonus.</value>
		public float CrossRealmAttackBonus
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets the map info config.
		/// </summary>
		/// <value>The map config.</value>
		public MapConfig MapConfig
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets the pvp specific config.
		/// </summary>
		/// <value>The pvp config.</value>
		public PvpConfig PvpConfig
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets or sets the cost in coins to move a player to a different kingdom.
		/// </summary>
		/// <value>The kingdom move cost.</value>
		public int MoveKingdomCost
		{
			get;
			internal set;
		}
	}
}
