using System;
using System.Collections.Generic;
using Belvevik.Kotr;
using Belvevik.Server.Api;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model
{

    // LoginReport is the server side response from Support::getLoginReport
    public class LoginReport: GSModel
	{
		/// <summary>
		/// The new shield expiry after the player loses all of their keeps
		/// </summary>
		/// <value>The shield expiry.</value>
		internal DateTime ShieldExpiry { get; set; }
		/// <summary>
		/// Duration of the shield in part of the shieldExpiry
		/// </summary>
		/// <value>The duration of the shield.</value>
		internal int ShieldDuration { get; set; }
		// The user id of the attacker that overtook the last keep.
		internal string KeepAttackerId { get; set; }
		// The kingdom info of the attacker that last took your shield.
		internal KingdomInfo KeepAttacker {get; set;}
		/// <summary>
		/// Part of the login report; its Action is NOTIFY, so the model is announced but not kept.
		/// </summary>
		internal string KeepAttackerAlliance {get; set;}
		internal string KeepDefeatReport {get; set;}


		// @param battlesFought a map where the keys are the attacker id's and the
		// value is a complex object. Armies are from the defenders perspective
		// attackerArmy is an object were the keys are the armyIds and all army modifiers are the values
		// defenseArmies is a map where the keys are the armyIds and the values are the all army modifiers
		public Dictionary<string, KingdomInfo> BattlesFought {get; private set;}
		/// <summary>
		/// Keyed by id, per district.
		/// </summary>
		public Dictionary<string, DistrictDefenseReport> DistrictDefenseBreakdown {get; private set;}

		public LoginReport()
		{
			BattlesFought = new Dictionary<string, KingdomInfo>();
			DistrictDefenseBreakdown = new Dictionary<string, DistrictDefenseReport>();
		}

		// Digit.Server.Api.GSModel
		// ----------------------
		internal override void Reset ()
		{
		}

		internal override ModelAction Action
		{
			get
			{
				return ModelAction.NOTIFY;
			}
		}
	}

	/// <summary>
	/// Client-side representation of the login report.
	/// </summary>
	public class LoginReportData
	{
		/// <summary>
		/// Login data about the defense of the kingdom.
		/// </summary>
		public class CommanderDefenseInfo
		{
		    public CommanderData data;
			// The total exp earned for defenders of this kingdom
			public int totalExp;
			// In case we need to distinguish this kingdom is defenders
			// vs involvement in offense
			public bool involvedInBattle;
		}

		/// <summary>
		/// Security information for when or if the shield time was extended or refunded.
		/// This is explicitly for timeline notifications.
		/// </summary>
		public class GriefShieldNotification
		{
		    /// <summary>
		    /// The clock is passed in so TimeRemaining can be checked against an injected time.
		    /// </summary>
		    private IDateTimeFactory _dateTimeFactory;
            internal GriefShieldNotification(IDateTimeFactory dtf) { _dateTimeFactory = dtf; }

			/// <summary>
			/// Gets the shield timer duration.
			/// </summary>
			/// <value>The duration of the shield timer.</value>
			public int ShieldDuration { get; internal set; }
			/// <summary>
			/// The id of the kingdom that attempted to capture your keep but could not because
			/// they lost the battle. This is the kingdom that caused the refund or extension.
			/// </summary>
			/// <value>The battle I.</value>
			internal string BattleId {
				set {
					_battleId = value;
				}
			}

			/// <summary>
			/// The shield time once this notification has been processed.
			/// </summary>
			/// <value>The shield expiry.</value>
			public DateTime ShieldExpiry { get; internal set; }
			/// <summary>
			/// Milliseconds until the shield expires, clamped to 0.
			/// </summary>
			public long TimeRemaining {
				get {
					TimeSpan span = ShieldExpiry - _dateTimeFactory.UtcNow;
					return (long)Math.Max(0, span.TotalMilliseconds);
				}
			}
			private string _battleId;
		}

		/// <summary>
		/// Information about the kingdom that defeated you and took your last keep allowing them to remove your shield.
		/// </summary>
		public class LastKeepAttackerInfo
		{
			/// <summary>
			/// The KingdomInfo of the kingdom that attacked
			/// </summary>
			public KingdomInfo kingdomInfo;
			/// <summary>
			/// The alliance of the player that attacked. This could be null or empty.
			/// </summary>
			public string allianceName;
			/// <summary>
			/// The grief shield extension or refund security information.
			/// </summary>
			public GriefShieldNotification griefShieldData;
			/// <summary>
			/// Lowercase public fields, which are filled in directly.
			/// </summary>
			public bool inRealmRange;
			public string userId;
		}

		/// <summary>
		/// A model of the retval for DataSvc.support.getLoginReport
		/// </summary>
		public LoginReportData(){
			Reports = new List<BattleReport>();
			Commanders = new Dictionary<string, CommanderDefenseInfo> ();
			// Starts as true until the report shows the keep had no defenders.
			KeepDefended = true;
		}

		/// <summary>
		/// The battles that occured and consequently the history of did the projected tabulation
		/// from the client-side constructStrings.
		/// </summary>
		/// <value>The reports.</value>
		public List<BattleReport> Reports{get;protected set;}

		/// <summary>
		/// The number of commanders that defending the keep during the battles.
		/// </summary>
		/// <value>Number of commanders defendeing.</value>
		public Dictionary<string,CommanderDefenseInfo> Commanders{get;protected set;}


		public LastKeepAttackerInfo AttackerInfo
		{
			get;
			internal set;
		}

		/// <summary>
		/// Flag indicating whether or not your last keep had any defenders.
		/// </summary>
		/// <value><c>true</c> if is keep defended; otherwise, <c>false</c>.</value>
		public bool KeepDefended {
			get;
			internal set;
		}
	}
}
