using System;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Battles;
using System.Collections.Generic;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model
{
	/// <summary>
	/// Deployment state of one commander. TargetData keys depend on DeploymentType.
	/// </summary>
	public class DeploymentData
	{
		private Spoils _bonusSpoils;

		public DeploymentData()
		{
			TargetData = new Dictionary<string, string>();
		}

		public BType DeploymentType
		{
			get;
			internal set;
		}

		public long TravelTime
		{
			get;
			internal set;
		}

		public DateTime TravelStartServer
		{
			get;
			internal set;
		}

		public TravelPath Path
		{
			get;
			internal set;
		}
		
		public string BattleReportId
		{
			get;
			internal set;
		}

		internal Spoils BonusSpoils
		{
			set { _bonusSpoils = value; }
		}

		/// <summary>
		/// Checks to see if the commander was recalled for faster travel back to base.
		/// </summary>
		/// <value><c>true</c> if is recalled; otherwise, <c>false</c>.</value>
		public bool IsRecalled
		{
			get;
			internal set;
		}

		/// <summary>
		/// Returns useful data about the deployment. These params differ depending on what kind
		/// of deployment it is. Names are specified below.
		/// 
		/// PVP:
		/// target_id - user name of PVP target (DEPRECATED; BUT STILL FILLED IN)
		/// districts - district IDs (singular or multiple)
		/// 
		/// PVE:
		/// level - Level of the goblin battle
		/// type - The type of the resoource reward (Food, Wood, Ore, Silver)
		/// 
		/// GATHER:
		/// type - type of the conquerable tile target (Food, Wood, Ore, Tower)
		/// tid - the id of the conquerable tile target
		/// 
		/// KINGDOM:
		/// type
		/// 
		/// REALM:
		/// target_id - where the target_id is the realm id.
		/// 
		/// </summary>
		/// <value>The target data.</value>
		public Dictionary<string, string> TargetData
		{
			get;
			internal set;
		}

		public DateTime TravelStartLocal
		{
			get { return DateTimeUtils.ServerToLocalTime(TravelStartServer); }
		}

		public string TargetName
		{
			get
			{
				if (TargetData.ContainsKey("target_id"))
				{
					return TargetData["target_id"];
				}
				return null;
			}
		}

		public string ConquerableTileId
		{
			get
			{
				if (TargetData.ContainsKey("tid"))
				{
					return TargetData["tid"];
				}
				return null;
			}
		}

		/// <summary>
		/// Two deployments are equal when their target_id values match, including both being
		/// absent. GetHashCode does not follow this equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;

			DeploymentData dd = (DeploymentData)obj;
			return string.Equals(TargetName, dd.TargetName);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
