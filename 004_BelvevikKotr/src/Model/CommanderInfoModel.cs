/*
 * Builds a read-only snapshot of one commander from a JSON node. The constructor is private, so
 * FromJson is the only way to create an instance: it copies the plain fields, parses the army
 * breakdown, optional deployment data and optional target tile. Every deployment-related property
 * first checks IsDeployed and, when there is no deployment, falls back to a default (UNKNOWN, 0,
 * null or false) instead of throwing.
 */
using System;
using Belvevik.Kotr.Model.Parse;
using Belvevik.Server.Api;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model
{
	public class CommanderInfoModel : GSModel
	{
		private CommanderInfoModel()
		{
		}

		internal override ModelAction Action
		{
			get { return ModelAction.VOLATILE; }
		}

		public int CommanderId
		{
			get;
			private set;
		}

		public string UserId
		{
			get;
			private set;
		}

		public CommanderState State
		{
			get;
			private set;
		}

		public int Level
		{
			get;
			private set;
		}

		public int CurrentKillStreak
		{
			get;
			protected set;
		}

		public ArmyBreakdown Breakdown
		{
			get;
			private set;
		}

		public int ArmySize
		{
			get;
			private set;
		}

		private DeploymentData DeploymentData
		{
			get;
			set;
		}

		public Tile TargetTile
		{
			get;
			internal set;
		}

		public bool IsDeployed
		{
			get { return DeploymentData != null; }
		}

		public BType BattleType
		{
			get
			{
				if (IsDeployed)
				{
					return DeploymentData.DeploymentType;
				}
				return BType.UNKNOWN;
			}
		}

		public long TravelTimeRemaining
		{
			get
			{
				if (IsDeployed)
				{
					// The end of travel is the local start time plus TravelTime, read here as
					// seconds, minus the current UTC time. For example, with a start of 10:00:00,
					// a TravelTime of 90 and a current time of 10:01:00, the result is 30000 ms.
					// Once that moment has passed, the value is clamped to 0.
					TimeSpan travelTime = DeploymentData.TravelStartLocal + TimeSpan.FromSeconds(DeploymentData.TravelTime) -
						KotrContext.Instance.DateTimeFactory.UtcNow;
					
					return (long)Math.Max(0, travelTime.TotalMilliseconds);
				}
				return 0;
			}
		}

		public bool IsReturning
		{
			get { return State == CommanderState.RETURNING; }
		}

		public bool WasRecalled
		{
			get
			{
				if (IsDeployed)
				{
					// Both conditions are needed: returning after a finished battle is not a
					// recall unless the deployment's IsRecalled flag is also set.
					return State == CommanderState.RETURNING && DeploymentData.IsRecalled;	
				}
				return false;
			}
		}

		public int PveLevel
		{
			get
			{
				if (IsDeployed && DeploymentData.DeploymentType == BType.PVE && DeploymentData.TargetData.ContainsKey("level"))
				{
					// int.Parse throws if the stored level is not an integer.
					return int.Parse(DeploymentData.TargetData["level"]);
				}
				return 0;
			}
		}

		public string PveResourceType
		{
			get
			{
				if (IsDeployed && DeploymentData.DeploymentType == BType.PVE && DeploymentData.TargetData.ContainsKey("type"))
				{					
					// The type is lowercased first, so "Wood" and "WOOD" both become "timber".
					// Other types are returned lowercased and otherwise unchanged.
					string type = DeploymentData.TargetData["type"].ToLowerInvariant();
					if(type.Equals("wood")) type = "timber";
					return type;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the username of the commander targeted for PvP or the district id of the commander targeted in an alliance battle
		/// </summary>
		public string[] PvPTargets
		{
			get
			{
				if (IsDeployed && DeploymentData.DeploymentType == BType.RAID && DeploymentData.TargetData.ContainsKey("districts"))
				{
					// Only RAID deployments that carry a "districts" entry qualify. "a,b" yields
					// two entries, and the parts are not trimmed.
					return DeploymentData.TargetData["districts"].Split(',');
				}
				return null;
			}
		}

		public string TargetId
		{
			get
			{
				if (IsDeployed)
				{
					return DeploymentData.TargetName;
				}
				return null;
			}
		}

		internal override void Reset()
		{
		}

		public static CommanderInfoModel FromJson(JsonNode json)
		{
			CommanderInfoModel model = new CommanderInfoModel();
			model.UserId = json.GetField("user_id").str;
			model.CommanderId = json.GetField("commander_id").i;
			model.Breakdown = new ArmyBreakdownParser().Parse(json.GetField("breakdown"));
			// ArmySize is copied from the breakdown, so the breakdown must be parsed first.
			model.ArmySize = model.Breakdown.ArmySize;
			// The state is cast directly from the integer field.
			model.State = (CommanderState)json.GetField("state").i;
			model.Level = json.GetField("level").i;
			model.CurrentKillStreak = json.GetField("current_kill_streak").i;

			JsonNode deploymentNode = json.GetField("deployment_data");
			// An explicit JSON null clears DeploymentData, which makes IsDeployed false and sends
			// every deployment property to its default.
			if (deploymentNode.type == JsonNode.Type.NULL)
			{
				model.DeploymentData = null;
			}
			else
			{
				model.DeploymentData = new DeploymentDataParser().Parse(deploymentNode);
			}

			// target_tile is optional; when it is absent, TargetTile stays null.
			if (json.HasField("target_tile"))
			{
				model.TargetTile = (Tile)new TileParser(KotrContext.Instance.DateTimeFactory).Parse(json.GetField("target_tile"));
			}

			return model;
		}
	}
}
