/*
 * Holds kingdom state for the client. Kingdom is the player's own kingdom, filled through internal
 * setters and reported to the model framework as STORE_AND_NOTIFY. It keeps its times in server
 * time, and its getters turn them into local time or remaining milliseconds. KingdomInfo is a
 * lighter record of any kingdom: it tracks when it was fetched, can act as a shared default
 * placeholder and writes itself to JSON. KOTRError identifies a server error by code and type.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Belvevik.Kotr;
using Belvevik.Server.Api;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Api;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Kingdom represents the clients kingdom and associated state.
	/// It tracks various things such as kingdom name and xp, commaners,
	/// resources, and recruits.
	/// </summary>
	public class Kingdom : GSModel
	{
		public static readonly int MAX_TUTORIAL_SERVER_STATE = int.MaxValue;
		public static readonly int MAX_TUTORIAL_CLIENT_STATE = 32; //usually this will match the SERVER state, but sometimes the client has special states for UI

		/// <summary>
		/// Both dictionaries start empty, so readers see no null unless a subclass replaces them.
		/// </summary>
		public Kingdom()
		{
			CurrentObjectives = new Dictionary<string, Objective>();
			UnclaimedRewards = new Dictionary<string, UnclaimedReward>();
		}

		// public properties
		// ----------------------
		public string Name { get; internal set; }
		public string UserId { get; internal set; }
		public MapPoint Location { get; internal set; }

		internal string _raceSpecId;

		/// <summary>
		/// Looked up from the static config on every read using the stored id; null while no id has
		/// been set.
		/// </summary>
		public RaceSpec RaceSpec 
		{ 
			get
			{
				return _raceSpecId == null ? null : ServerConfig.StaticModel.RaceSpecs[_raceSpecId];
			}
		}

		/// <summary>
		/// How much experience has the player earned so far
		/// </summary>
		/// <value>The XP.</value>
		public long XP { get; internal set; }

		/// <summary>
		/// Current player level
		/// </summary>
		/// <value>The level.</value>
		public int Level { get; internal set; }

		/// <summary>
		/// Player level XP threshold the current level starts at
		/// </summary>
		/// <value>The level XP start.</value>
		public long LevelXPStart{ get; internal set; }
		/// <summary>
		/// Player level XP threshold to level up
		/// </summary>
		/// <value>The level XP end.</value>
		public long LevelXPEnd{ get; internal set; }


		public int TutorialStage{ get; internal set; }

		//For combat rating purposes
		public int LongestKillStreak{ get; internal set; }

		public Dictionary<string, UnclaimedReward> UnclaimedRewards
		{
			get;
			protected set;
		}

		public Dictionary<string, Objective> CurrentObjectives
		{
			get;
			protected set;
		}

		// public properties
		// ----------------------
		public int WatchtowerLevel
		{
			get;
			internal set;
		}

		/// <summary>
		/// Kept in server time; ShieldExpiryLocal converts it, and ShieldTimeLeft counts down from
		/// the converted value.
		/// </summary>
		public DateTime ShieldExpiryServer { get; internal set; }
		public string SigilConfig { get; internal set; }

		/// <summary>
		/// The number of builders for each queue. KoTR allows 2 currently. But could support more.
		/// </summary>
		public int NumBuilders { get; internal set; }

		// This is an original short from the API.
		// May need to modify to account for large numbers
		public int NumRecruiters { get; internal set; }
		public int NumResearchers { get; internal set; }
		
		// updated from players_kingdom
		// used to store the total battle rating of the defenders collectively
		public int BuildingRating{ get; internal set;}

		public string Alliance { get; set; }
		public int NameChangeCount{ get; internal set;}

		public bool Protected{ get; internal set;}

		public KingdomState State
		{
			get;
			internal set;
		}


		public DateTime LastMovedServer{ get; internal set; }
		public DateTime LastAllianceJoinServer{ get; internal set; }

		public DateTime ShieldExpiryLocal
		{
			get
			{
				return DateTimeUtils.ServerToLocalTime (ShieldExpiryServer);
			}
		}

		/// <summary>
		/// Milliseconds from now to the local shield expiry, never negative; the local named
		/// seconds holds ticks. An expiry 90 seconds ahead gives 90000, and a past one gives 0.
		/// </summary>
		public long ShieldTimeLeft
		{
			get
			{
				long seconds = KotrContext.Instance.DateTimeFactory.UtcNow.Ticks;

				return (long)Math.Max (0, TimeSpan.FromTicks (ShieldExpiryLocal.Ticks - seconds).TotalMilliseconds);
			}
		}


		/// <summary>
		/// Compares in server time against DateTimeUtils.LatestServerTime, whereas ShieldTimeLeft
		/// uses the local clock.
		/// </summary>
		public bool Shielded
		{
			get
			{
				
				//shield expirey hasnt been completely set
				if(ShieldExpiryServer == DateTime.MinValue)
					return false;
				
				return ShieldExpiryServer > DateTimeUtils.LatestServerTime;
			}
		}

		public DateTime LastMovedLocal
		{
			get
			{
				return DateTimeUtils.ServerToLocalTime(LastMovedServer);
			}
		}

		public DateTime LastAllianceJoinLocal
		{
			get
			{
				return DateTimeUtils.ServerToLocalTime(LastAllianceJoinServer);
			}
		}


		/// <summary>
		/// The cooldown ends at the local last-move time plus MoveCooldownMinutes, and the result
		/// is the milliseconds still to wait, clamped at 0; e.g. a 60-minute cooldown with the last
		/// move 45 minutes ago gives 900000.
		/// </summary>
		public long LastMovedCooldownRemaining
		{
			get
			{
				long localTick = (LastMovedLocal + TimeSpan.FromSeconds(ServerConfig.StaticModel.Config.MoveCooldownMinutes * 60)).Ticks;
				long currentTick = KotrContext.Instance.DateTimeFactory.UtcNow.Ticks;
				return (long)Math.Max(0, TimeSpan.FromTicks(localTick - currentTick).TotalMilliseconds);
			}
		}


		/// <summary>
		/// Same calculation as LastMovedCooldownRemaining, using the last alliance join and
		/// JoinAllianceCooldownMinutes.
		/// </summary>
		public long LastAllianceJoinCooldownRemaining
		{
			get
			{
				long localTick = (LastAllianceJoinLocal + TimeSpan.FromSeconds(ServerConfig.StaticModel.Config.JoinAllianceCooldownMinutes * 60)).Ticks;
				long currentTick = KotrContext.Instance.DateTimeFactory.UtcNow.Ticks;
				return (long)Math.Max(0, TimeSpan.FromTicks(localTick - currentTick).TotalMilliseconds);
			}
		}

		// private

		internal DateTime LastHarvestTimeServer
		{
			set
			{
				_lastHarvestTimeServer = value;
			}
		}
		/// <summary>
		/// Backing field for the write-only LastHarvestTimeServer setter.
		/// </summary>
		private DateTime _lastHarvestTimeServer;


		/// <summary>
		/// Backing field for the write-only PopulationCap setter.
		/// </summary>
		int _populationCap;
		internal int PopulationCap
		{
			set
			{
				_populationCap = value;
			}
		}


		// Digit.Server.Api.GSModel
		// ----------------------

		internal override void Reset ()
		{
		}

		/// <summary>
		/// Every Kingdom reports STORE_AND_NOTIFY, whereas LoginReport reports NOTIFY.
		/// </summary>
		internal override ModelAction Action
		{
			get
			{
				return ModelAction.STORE_AND_NOTIFY;
			}
		}

	}

	/// <summary>
	/// Public details of one kingdom; fetchTime and _default let callers tell a recent fetch from a
	/// stale one or from the shared placeholder.
	/// </summary>
	public class KingdomInfo: IInfo
	{
		internal DateTime fetchTime;
		internal bool _default = false;


		public KingdomInfo()
		{
		}


		public bool IsDefault { get{return _default;}}
		/// <summary>
		/// Fresh for 120 seconds after fetchTime; this check uses DateTime.UtcNow directly, while
		/// fetchTime comes from KotrContext's date time factory.
		/// </summary>
		public bool IsFresh ()
		{
			return fetchTime + TimeSpan.FromSeconds(120) > DateTime.UtcNow;
		}

		/// <summary>
		/// Changes Alliance only, leaving fetchTime and the default flag as they were.
		/// </summary>
		public void SetClientSideAlliance(string allianceId)
		{
			// Don't call functions on models that are supposed to be thin. Models are not storing logic, views / view models / unity should do that.
			Alliance = allianceId;	
		}


		public MapPoint Position
		{
			get;
			internal set;
		}

		public string Name
		{
			get;
			internal set;
		}

		public int BuildingRating
		{
			get;
			internal set;
		}

		public string Sigil
		{
			get;
			internal set;
		}

		public DateTime ShieldExpiryServer
		{
			get;
			internal set;
		}

		public DateTime ShieldExpiryLocal
		{
			get
			{
				return DateTimeUtils.ServerToLocalTime(ShieldExpiryServer);
			}
		}

		/// <summary>
		/// Built once, when KingdomInfo's static fields are first initialised, so its fetchTime is
		/// fixed then and IsFresh turns false 120 seconds later; IsDefault is true for it. The
		/// instance is shared, so any change to it is seen by every holder.
		/// </summary>
		internal static readonly KingdomInfo _defaultKingdomInfo = new KingdomInfo()
		{
			Position = new MapPoint(0, 0),
			Name = "?",
			BuildingRating = 0,
			Sigil = string.Empty,
			ShieldExpiryServer = DateTimeUtils.LatestServerTime,
			Level = 0,

			Shrines = new List<string>(),
			RealmTowers = new List<MapPoint>(),
			Alliance = null,
			fetchTime = KotrContext.Instance.DateTimeFactory.UtcNow,
			_default = true
		};

		public int Level
		{
			get;
			internal set;
		}

		public string Alliance
		{
			get;
			internal set;
		}

		public List<string> Shrines
		{
			get;
			internal set;
		}
		public List<MapPoint> RealmTowers
		{
			get;
			internal set;
		}

		public bool Protected
		{
			get;
			internal set;
		}

		/// <summary>
		/// True while the local shield expiry is ahead of the factory's current time, or whenever
		/// Protected is set, whatever the timer says.
		/// </summary>
		public bool Shielded
		{
			get 
			{
				return ShieldExpiryLocal > KotrContext.Instance.DateTimeFactory.UtcNow || Protected;
			}
		}

		public int LongestKillStreak
		{
			get;
			internal set;
		}

		public float BattleRating
		{
			get;
			internal set;
		}

		/// <summary>
		/// Sets every field except Shrines, RealmTowers and BattleRating, stamps fetchTime with the
		/// current time and marks the info as no longer the default.
		/// </summary>
		public void ExplicitSetAll(MapPoint position, string kingdomName, int buildRating, string sigil,
			DateTime shieldExpiryServer, int level, string alliance, bool isProtected, int longestKillStreak)
		{
			Position = position;
			Name = kingdomName;
			BuildingRating = buildRating;
			Sigil = sigil;
			ShieldExpiryServer = shieldExpiryServer;
			Level = level;
			Alliance = alliance;
			fetchTime = KotrContext.Instance.DateTimeFactory.UtcNow;
			Protected = isProtected;
			_default = false;
			LongestKillStreak = longestKillStreak;
		}

		/// <summary>
		/// Position must be set, since its X and Y are read directly. shrines and realm_towers are
		/// always written as arrays, empty when their lists are null, and each tower becomes an
		/// "x:y" string, e.g. (12, 7) gives "12:7".
		/// </summary>
		public JsonNode ToJson()
		{
			JsonNode results = new JsonNode(JTokenType.Object);
			JsonNode position = new JsonNode(JTokenType.Object);
			results.AddField("position", position);
			position.AddField("x", Position.X);
			position.AddField("y", Position.Y);

			JsonNode shrines = new JsonNode(JTokenType.Array);
			results.AddField("shrines", shrines);

			if(Shrines != null)
			{
				foreach(string shrineId in Shrines)
				{
					shrines.Add(new JsonNode(shrineId));
				}
			}

			JsonNode realmTowers = new JsonNode(JTokenType.Array);
			results.AddField("realm_towers", realmTowers);

			if(RealmTowers != null)
			{
				foreach(MapPoint towerPos in RealmTowers)
				{
					realmTowers.Add(new JsonNode(string.Format("{0}:{1}", towerPos.X, towerPos.Y)));
				}
			}

			results.AddField("kingdom_name", Name);
			results.AddField("build_rating", BuildingRating);
			results.AddField("sigil", Sigil);
			// The shield expiry is written as a timestamp from the date time factory rather than
			// as a DateTime.
			results.AddField("shield_expiry", KotrContext.Instance.DateTimeFactory.UtcTimestamp(ShieldExpiryServer));
			results.AddField("level", Level);
			results.AddField("alliance", Alliance);
			results.AddField("protected", Protected);
			results.AddField("longest_kill_streak", LongestKillStreak);
			results.AddField("battle_rating", BattleRating);

			return results;
		}
	}


	/// <summary>
	/// Identity is Code plus Type; Message takes no part in equality or hashing.
	/// </summary>
	public class KOTRError
	{
		public int Code { get; private set; }
		public string Type { get; private set; }
		public string Message {get; private set; }
		
		private JsonNode _errorNode;

		public KOTRError (int code, string type)
		{
			this.Code = code;
			this.Type = type;
		}

		public KOTRError (int code, string type, string message) : this(code, type)
		{
			Message = message;
		}

		public override bool Equals (object obj)
		{
			if (obj == null)
				return false;

			KOTRError e = obj as KOTRError;
			if ((object)e == null)
				return false;

			// Type must be non-null on this instance, since Type.Equals is called on it.
			return Code == e.Code && Type.Equals(e.Type);
		}

		public override int GetHashCode ()
		{
			return Code.GetHashCode() ^ Type.GetHashCode ();
		}

		public string ToString()
		{
			// E.g. type "auth" with code 401 gives "auth_401".
			return Type + "_" + Code;
		}

		public static bool operator == (KOTRError a, KOTRError b)
		{
			// The reference check covers two nulls first; after that, exactly one null gives
			// false, and otherwise Code and Type are compared as in Equals.
			if (ReferenceEquals (a, b))
			{
				return true;
			}

			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Code == b.Code && a.Type.Equals(b.Type);
		}

		public static bool operator != (KOTRError a, KOTRError b)
		{
			return !(a == b);
		}
	}
}
