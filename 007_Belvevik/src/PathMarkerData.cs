/*
 * Holds what the world map needs to draw one travel path: whose path it is, how far along it is,
 * how long is left, and which commander, battle, report or public path it came from. A new
 * instance starts as Unknown with only the path id and our kingdom's name and id. One SetFor...
 * method then fixes the Type and stores the source object for that case. The query methods switch
 * on Type and read from the object the matching setter stored. Fields a setter does not assign
 * keep whatever an earlier setter left in them.
 */
using UnityEngine;
using Belvevik.Kotr;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.Info;

#pragma warning disable 0168

public class PathMarkerData
{
	public enum PathMarkerType
	{
		Unknown = 0,
		Travelling = 1,
		DetectedIncoming = 2,
		UnDetectedIncoming = 3,
		Public = 4,
		ReturningFromBattle = 5,
		ReturningFromNoBattle = 6
	}

	public PathMarkerType Type { get; private set; }


	public
	int					PathId { get; private set; }

	/// <summary>
	/// Journey completion copied from the source object at setup; settable so it can be refreshed
	/// without calling a SetFor... method again.
	/// </summary>
	public
	float				Progress { get; set; }

	/// <summary>
	/// Time left until arrival in milliseconds. It comes from the commander's remaining TimeSpan,
	/// which the cast truncates to whole milliseconds, or directly from the battle or public path.
	/// </summary>
	public
	long				TravelTimeMilliseconds { get; set; }

	public
	string				OurKingdomName { get; private set; }

	public
	string				OurKingdomId { get; private set; }

	public
	CommanderData		CommanderData { get; private set; }

	public
	BattleImpl			Battle { get; private set; }

	public
	BattleReport		BattleReport { get; private set; }

	public
	PublicPath			PublicPath { get; private set; }

	public
	bool				PublicDetected { get; set; }

	public
	KingdomInfo			OriginKingdomInfo { get; private set; }

	public
	KingdomInfo			DestinationKingdomInfo { get; private set; }


	/// <summary>
	/// True only for a returning marker that has a battle report with at least one of the five
	/// resource spoils above zero. For example, Stone 40 with all others 0 gives true, while a
	/// Travelling marker gives false whatever its report holds.
	/// </summary>
	public
	bool				HasResourceLoot
	{
		get
		{
			if (IsReturning ())
			{
				if (BattleReport != null)
				{
					if (BattleReport.Spoils.Food > 0 || BattleReport.Spoils.Stone > 0 || BattleReport.Spoils.Ore > 0 || BattleReport.Spoils.Timber > 0 || BattleReport.Spoils.Silver > 0)
					{
						return true;
					}
				}
			}

			return false;
		}
	}
	
	/// <summary>
	/// Loot tier of the stored commander, or 0 when no commander has been set, as for incoming and
	/// public markers.
	/// </summary>
	public
	int					ItemLootTier
	{
		get
		{
			if (CommanderData != null)
			{
				return CommanderData.LootTier;
			}

			return 0;
		}
	}
	
	/// <summary>
	/// Leaves Type as Unknown, so until a SetFor... method runs, GetCommanderId returns -1 and
	/// GetTargetName, GetUserId and GetAttackType return empty strings.
	/// </summary>
	public PathMarkerData(int pathId, string ourKingdomName, string ourKingdomId)
	{
		Type = PathMarkerType.Unknown;
		PathId = pathId;
		OurKingdomName = ourKingdomName;
		OurKingdomId = ourKingdomId;
		OriginKingdomInfo = null;
		DestinationKingdomInfo = null;
		PublicDetected = false;
	}
	
	/// <summary>
	/// Our own commander on its outward journey; progress and remaining time are read from
	/// commanderData.Commander, so both must be non-null.
	/// </summary>
	public void SetForTravelling (CommanderData commanderData, KingdomInfo originInfo, KingdomInfo destInfo)
	{
		Type 					= PathMarkerType.Travelling;
		CommanderData			= commanderData;
		Progress				= commanderData.Commander.JourneyCompletion;
		TravelTimeMilliseconds	= (long)(commanderData.Commander.TravelTimeRemaining.TotalMilliseconds);
		OriginKingdomInfo		= originInfo;
		DestinationKingdomInfo	= destInfo;
	}
	
	/// <summary>
	/// Incoming march we can see; progress and time until the attack come from the battle rather
	/// than a commander.
	/// </summary>
	public void SetForDetectedIncoming (BattleImpl battle, KingdomInfo originInfo, KingdomInfo destInfo)
	{
		Type 					= PathMarkerType.DetectedIncoming;
		Battle					= battle;
		Progress				= battle.PercrentageTravelComplete ();
		TravelTimeMilliseconds	= battle.GetTimeTillAttack ();
		OriginKingdomInfo		= originInfo;
		DestinationKingdomInfo	= destInfo;
	}

	/// <summary>
	/// Stores no destination, so DestinationKingdomInfo keeps whatever an earlier setter stored.
	/// </summary>
	public void SetForUnDetectedIncoming (BattleImpl battle, KingdomInfo originInfo)
	{
		Battle					= battle;
		Type 					= PathMarkerType.UnDetectedIncoming;
		Battle					= battle;
		Progress				= battle.PercrentageTravelComplete ();
		TravelTimeMilliseconds	= battle.GetTimeTillAttack ();
		OriginKingdomInfo		= originInfo;
	}

	/// <summary>
	/// Another player's march; progress and time come from the public path, and only the origin is
	/// stored.
	/// </summary>
	public void SetForPublic (PublicPath path, KingdomInfo originInfo)
	{
		Type 					= PathMarkerType.Public;
		PublicPath				= path;
		Progress				= path.JourneyCompletion;
		TravelTimeMilliseconds	= path.MillisUntilArrival;
		OriginKingdomInfo		= originInfo;
	}
	
	/// <summary>
	/// The report kept here is what HasResourceLoot, IsAttacker, GetTotalTroops and GetAttackType
	/// read for this type.
	/// </summary>
	public void SetForReturningFromBattle (BattleReport battleReport, CommanderData commanderData, KingdomInfo originInfo, KingdomInfo destInfo)
	{
		Type 					= PathMarkerType.ReturningFromBattle;
		BattleReport			= battleReport;
		CommanderData			= commanderData;
		Progress				= commanderData.Commander.JourneyCompletion;
		TravelTimeMilliseconds	= (long)(commanderData.Commander.TravelTimeRemaining.TotalMilliseconds);
		OriginKingdomInfo		= originInfo;
		DestinationKingdomInfo	= destInfo;
	}

	/// <summary>
	/// No report or destination is stored, and GetAttackType reports this type as RECALL.
	/// </summary>
	public void SetForReturningFromNoBattle (CommanderData commanderData, KingdomInfo originInfo)
	{
		Type = PathMarkerType.ReturningFromNoBattle;
		CommanderData			= commanderData;
		Progress				= commanderData.Commander.JourneyCompletion;
		TravelTimeMilliseconds	= (long)(commanderData.Commander.TravelTimeRemaining.TotalMilliseconds);
		OriginKingdomInfo		= originInfo;
	}

	/// <summary>
	/// Only Travelling and ReturningFromBattle can yield true. A Travelling march to a resource
	/// tile, or one already recalled, counts as not attacking; otherwise the pending battle
	/// decides.
	/// </summary>
	public bool IsAttacker ()
	{
		bool attacker = false;

		switch(Type)
		{
			case PathMarkerType.Travelling:
			{
				// Ideally this shouldn't be hard coded
				if ((CommanderData.Commander.DeploymentData.DeploymentType == BType.RESOURCE_TILE) || (CommanderData.Commander.DeploymentData.IsRecalled))
				{
					attacker = false;
				}
				else
				{
					attacker = CommanderData.PendingBattle.IsAttacker;
				}
				break;
			}
			case PathMarkerType.ReturningFromBattle:
			{
				attacker = BattleReport.IsAttacker;
				break;
			}
			default:
			{
				attacker = false;
				break;
			}
		}

		return attacker;
	}

	public bool IsIncoming ()
	{
		return (Type == PathMarkerType.DetectedIncoming || Type == PathMarkerType.UnDetectedIncoming);
	}
	
	public bool IsDetectedIncoming ()
	{
		return (Type == PathMarkerType.DetectedIncoming);
	}

	public bool IsReturning ()
	{
		return (Type == PathMarkerType.ReturningFromBattle || Type == PathMarkerType.ReturningFromNoBattle);
	}

	/// <summary>
	/// Only a Travelling marker reads the recall flag; every other type reports false.
	/// </summary>
	public bool IsRecalled ()
	{
		bool recalled = false;
		
		switch(Type)
		{
		case PathMarkerType.Travelling:
		{
			recalled = CommanderData.Commander.DeploymentData.IsRecalled;
		}
			break;
		}
		
		return recalled;
	}

	/// <summary>
	/// Outward and post-battle markers name the destination, or return an empty string when none
	/// was stored. Recall, incoming and public markers name the origin, which is read without a
	/// null check and so must be set.
	/// </summary>
	public string GetTargetName ()
	{
		string targetName = null;

		switch (Type)
		{
		case PathMarkerType.Travelling:
		{
			if (DestinationKingdomInfo == null)
			{
				targetName = string.Empty;
			}
			else
			{
				targetName = DestinationKingdomInfo.Name;
			}
		}
			break;
		case PathMarkerType.ReturningFromBattle:
		{
			if (DestinationKingdomInfo == null)
			{
				targetName = string.Empty;
			}
			else
			{
				targetName = DestinationKingdomInfo.Name;
			}
		}
			break;
		case PathMarkerType.ReturningFromNoBattle:
		{
			targetName = OriginKingdomInfo.Name;
		}
			break;
		case PathMarkerType.DetectedIncoming:
		{
			targetName = OriginKingdomInfo.Name;
		}
			break;
		case PathMarkerType.UnDetectedIncoming:
		{
			targetName = OriginKingdomInfo.Name;
		}
			break;
		case PathMarkerType.Public:
		{
			targetName = OriginKingdomInfo.Name;
		}
			break;
		default:
		{
			targetName = string.Empty;
		}
			break;
		}

		return targetName;
	}

	/// <summary>
	/// After a battle this counts our side of the report, chosen by IsAttacker; incoming and public
	/// markers give 0.
	/// </summary>
	public int GetTotalTroops ()
	{
		int totalTroops = 0;

		switch(Type)
		{
			case PathMarkerType.Travelling:
			case PathMarkerType.ReturningFromNoBattle:
			{
				totalTroops = CommanderData.Commander.Army.TotalTroops;
				break;
			}
			case PathMarkerType.ReturningFromBattle:
			{
				totalTroops = BattleReport.IsAttacker ? BattleReport.GetAttackingTroopCount() : BattleReport.GetDefendingTroopCount();
				break;
			}
			default:
			{
				totalTroops = 0;
				break;
			}
		}

		return totalTroops;
	}

	/// <summary>
	/// Own marches read the commander id, incoming ones the attacker's commander from the battle,
	/// and public ones the path's; -1 marks an Unknown marker.
	/// </summary>
	public int GetCommanderId ()
	{
		int commanderId = 0;
		
		switch(Type)
		{
		case PathMarkerType.Travelling:
		case PathMarkerType.ReturningFromBattle:
		case PathMarkerType.ReturningFromNoBattle:
		{
			commanderId = CommanderData.Commander.Id;
		}
			break;
		case PathMarkerType.DetectedIncoming:
		case PathMarkerType.UnDetectedIncoming:
		{
			commanderId = Battle.GetAttackerCommanderId ();
		}
			break;
		case PathMarkerType.Public:
		{
			commanderId = PublicPath.CommanderId;
		}
			break;
		default:
			commanderId = -1;
			break;
		}
		
		return commanderId;
	}

	/// <summary>
	/// For own marches this is the deployment's target name, for incoming and public marches the
	/// attacker; empty for Unknown.
	/// </summary>
	public string GetUserId ()
	{
		string id = string.Empty;

		switch(Type)
		{
			case PathMarkerType.Travelling:
			case PathMarkerType.ReturningFromBattle:
			case PathMarkerType.ReturningFromNoBattle:
			{
				id = CommanderData.Commander.DeploymentData.TargetName;
				break;
			}
			case PathMarkerType.DetectedIncoming:
			case PathMarkerType.UnDetectedIncoming:
			{
				id = Battle.GetAttackerUserId();
				break;
			}
			case PathMarkerType.Public:
			{
				id = PublicPath.GetAttacker();
				break;
			}
			default:
			{
				id = string.Empty;
				break;
			}
		}

		return id;
	}

	/// <summary>
	/// Defaults to our own kingdom id and is replaced by the attacker only for incoming and public
	/// markers. UIPathMarker uses the same owner rule when picking a sigil.
	/// </summary>
	public string CurrentUserId
	{
		get
		{
			string id = OurKingdomId;
			
			switch(Type)
			{
				case PathMarkerType.DetectedIncoming:
				case PathMarkerType.UnDetectedIncoming:
				{
					id = Battle.GetAttackerUserId();
					break;
				}
				case PathMarkerType.Public:
				{
					id = PublicPath.GetAttacker();
					break;
				}
				default:
				{
					break;
				}
			}		
			return id;
		}
	}
	
	/// <summary>
	/// Returns the fixed strings RESOURCE_TILE and RECALL for resource-tile marches and recalls.
	/// Otherwise it returns the battle type from the pending battle, report or incoming battle, and
	/// an empty string for public or Unknown markers.
	/// </summary>
	public string GetAttackType ()
	{
		string attackType = string.Empty;

		switch(Type)
		{
			case PathMarkerType.Travelling:
			{
				// Ideally this shouldn't be hard coded
				if (CommanderData.Commander.DeploymentData.DeploymentType == BType.RESOURCE_TILE)
				{
					attackType = "RESOURCE_TILE";
				}
				else
				{
					attackType = CommanderData.PendingBattle.BattleType;
				}
				break;
			}
			case PathMarkerType.ReturningFromBattle:
			{
				attackType = BattleReport.BattleType;
				break;
			}
			case PathMarkerType.ReturningFromNoBattle:
			{
				attackType = "RECALL";
				break;
			}
			case PathMarkerType.DetectedIncoming:
			case PathMarkerType.UnDetectedIncoming:
			{
				attackType = Battle.BattleType();
				break;
			}
			default:
			{
				attackType = string.Empty;
				break;
			}
		}

		return attackType;
	}

	/// <summary>
	/// Reads the resource from the conquered tile's resource tile descriptor, or UNKNOWN when no
	/// tile is conquered; CommanderData is read whatever the Type, so it must be set.
	/// </summary>
	public ResourceTypes GetResourceType()
	{
		if (CommanderData.ConqueredTile != null)
		{
			return CommanderData.ConqueredTile.GetConquerableTileDescriptor<ResourceTileDescriptor>().Resource;
		}
		
		return ResourceTypes.UNKNOWN;
	}
}
