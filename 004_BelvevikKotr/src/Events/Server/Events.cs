/*
 * Static event hubs, one class per game area, that let client code subscribe to server-driven
 * happenings and let code inside this assembly raise them. Each event pairs a private static
 * delegate field, seeded with an empty lambda, with a public event whose add accessor detaches the
 * handler before attaching it, and an internal Trigger method that invokes the field.
 * NotificationEvents.notificationEventMap links notification type strings to Trigger methods here
 * and in other event classes, so a received Notification can be routed by its type. Every handler
 * list is static and shared by all callers.
 */
using UnityEngine;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Events.Server
{
	#region Military Events

	public class MilitaryEvents
	{


		public delegate void UnitsSpawnedEvent(int unitId, int count);
		public delegate void UnitEquipmentResearchedEvent(int equipmentId);
		public delegate void CommanderEquipmentResearchedEvent(int equipmentId);



		/// <summary>
		/// Seeding with an empty lambda keeps the field from ever being null, since subscribers
		/// cannot reach that lambda to remove it, so TriggerUnitsDisbanded can invoke it directly
		/// even when nobody has subscribed.
		/// </summary>
		private static GameEvents.VoidEvent OnUnitsDisbandedDelegate = () => {};
		public static event GameEvents.VoidEvent OnUnitDisbanded
		{
			add
			{
				// Removing first makes subscription idempotent: adding handler H twice leaves a
				// single H, so one trigger calls it once and one unsubscribe detaches it
				// completely. Every add accessor in this file follows the same pattern.
				OnUnitsDisbandedDelegate -= value;
				OnUnitsDisbandedDelegate += value;

			}
			remove
			{
				OnUnitsDisbandedDelegate -= value;
			}
		}
		/// <summary>
		/// Handlers run synchronously on the calling thread in subscription order; an exception
		/// thrown by one handler stops the rest and reaches the caller.
		/// </summary>
		internal static void TriggerUnitsDisbanded()
		{
			OnUnitsDisbandedDelegate();
		}



		private static UnitsSpawnedEvent TroopsSpawnedDelegate = (int a, int b) => {};
		public static event UnitsSpawnedEvent OnTroopsSpawned
		{
			add
			{
				TroopsSpawnedDelegate -= value;
				TroopsSpawnedDelegate += value;
			}
			remove
			{
				TroopsSpawnedDelegate -= value;
			}
		}
		/// <summary>
		/// Forwards the spawned unit id and count unchanged to every subscriber.
		/// </summary>
		internal static void TriggerTroopsSpawned(int unitId, int count)
		{
			TroopsSpawnedDelegate(unitId, count);
		}



		/// <summary>
		/// Unit and commander research keep separate handler lists, so a subscriber to one never
		/// hears the other even though both carry only an equipment id.
		/// </summary>
		private static UnitEquipmentResearchedEvent UnitEquipmentResearchedDelegate = (int a) => {};
		public static event UnitEquipmentResearchedEvent OnUnitEquipmentResearched
		{
			add
			{
				UnitEquipmentResearchedDelegate -= value;
				UnitEquipmentResearchedDelegate += value;
			}
			remove
			{
				UnitEquipmentResearchedDelegate -= value;
			}
		}
		internal static void TriggerUnitEquipmentResearched(int equipmentId)
		{
			UnitEquipmentResearchedDelegate(equipmentId);
		}



		private static CommanderEquipmentResearchedEvent CommanderEquipmentResearchedDelegate = (int a) => {};
		public static event CommanderEquipmentResearchedEvent OnCommanderEquipmentResearched
		{
			add
			{
				CommanderEquipmentResearchedDelegate -= value;
				CommanderEquipmentResearchedDelegate += value;
			}
			remove
			{
				CommanderEquipmentResearchedDelegate -= value;
			}
		}
		internal static void TriggerCommanderEquipmentResearched(int equipmentId)
		{
			CommanderEquipmentResearchedDelegate(equipmentId);
		}
	}

	#endregion

	#region Notification Events

	public class NotificationEvents
	{
		public delegate void NotificationEvent(Notification note);

		/// <summary>
		/// Keys are matched with the dictionary's default case-sensitive string comparison, and
		/// each value is a Trigger method converted to NotificationEvent. A type string missing
		/// from the table finds no entry, so such a notification raises no event through it.
		/// Duplicate keys here would make the type fail to initialise.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string, NotificationEvent> notificationEventMap = new System.Collections.Generic.Dictionary<string, NotificationEvent>()
		{
			{"exc_cmd_unlock", CommanderEvents.TriggerCommanderGiven},
			{"battle_complete", BattleEvents.TriggerBattleComplete},
			{"incoming_attack", BattleEvents.TriggerAttackDetected},
			{"army_returned",  CommanderEvents.TriggerCommanderReturned},
			{"commander_level_up",  CommanderEvents.TriggerCommanderLevelledUp},
			{"scout_spotted",  ScoutEvents.TriggerScoutSpotted}, 
			{"new_scout_report",  ScoutEvents.TriggerScoutReportReceived},
			{"level_up",  KingdomEvents.TriggerLevelUp},
			{"level_up_special",  KingdomEvents.TriggerLevelUpSpecial},
			{"province_up",  KingdomEvents.TriggerProvinceUp},
			{"objective_complete",  ObjectiveEvents.TriggerObjectiveComplete},
			{"new_objectives",  ObjectiveEvents.TriggerNewObjective},
			{"grief_shield", KingdomEvents.TriggerGriefShieldActivated},
			{"force_move", KingdomEvents.TriggerRealmClosed},
			{"blacksmith_level_up", CraftingEvents.TriggerBlacksmithLevelUp},
			{"occupy_tile",  BattleEvents.TriggerTileOccupied},
			{"leave_tile",  BattleEvents.TriggerTileLost}
		};

		private static GameEvents.VoidEvent OnNotificationAcknowledgedDelegate = () => {};
	}

	#endregion

	#region Objective Events

	public class ObjectiveEvents
	{
		private static GameEvents.VoidEvent RewardClaimedDelegate = () => {};
		public static event GameEvents.VoidEvent OnRewardClaimed
		{
			add
			{
				RewardClaimedDelegate -= value;
				RewardClaimedDelegate += value;
			}
			remove
			{
				RewardClaimedDelegate -= value;
			}
		}
		internal static void TriggerRewardClaimed()
		{
			RewardClaimedDelegate();
		}



		/// <summary>
		/// Notification-carrying events share the NotificationEvents.NotificationEvent signature so
		/// their Trigger methods fit the value type of notificationEventMap.
		/// </summary>
		private static NotificationEvents.NotificationEvent ObjectiveCompleteDelegate = (Notification a) => {};
		public static event NotificationEvents.NotificationEvent OnObjectiveComplete
		{
			add
			{
				ObjectiveCompleteDelegate -= value;
				ObjectiveCompleteDelegate += value;
			}
			remove
			{
				ObjectiveCompleteDelegate -= value;
			}
		}
		/// <summary>
		/// Reached through the objective_complete entry of notificationEventMap; the Notification
		/// is passed on unchanged.
		/// </summary>
		internal static void TriggerObjectiveComplete(Notification note)
		{
			ObjectiveCompleteDelegate(note);
		}



		private static NotificationEvents.NotificationEvent NewObjectiveDelegate = (Notification a) => {};
		public static event NotificationEvents.NotificationEvent OnNewObjective
		{
			add
			{
				NewObjectiveDelegate -= value;
				NewObjectiveDelegate += value;
			}
			remove
			{
				NewObjectiveDelegate -= value;
			}
		}
		/// <summary>
		/// Reached through the new_objectives entry of notificationEventMap.
		/// </summary>
		internal static void TriggerNewObjective(Notification note)
		{
			NewObjectiveDelegate(note);
		}
	}

	#endregion

	#region PVE Events

	public class PveEvents
	{
		#region Events


		private static GameEvents.VoidEvent InitiateAttackDelegate = () => {};
		public static event GameEvents.VoidEvent OnAttackStarted
		{
			add
			{
				InitiateAttackDelegate -= value;
				InitiateAttackDelegate += value;
			}
			remove
			{
				InitiateAttackDelegate -= value;
			}
		}



		private static GameEvents.VoidEvent PveTargetsUpdatedDelegate = () => {};
		public static event GameEvents.VoidEvent OnPveTargetsUpdated
		{
			add
			{
				PveTargetsUpdatedDelegate -= value;
				PveTargetsUpdatedDelegate += value;
			}
			remove
			{
				PveTargetsUpdatedDelegate -= value;
			}
		}
		internal static void TriggerPveTargetsUpdated()
		{
			PveTargetsUpdatedDelegate();
		}
		#endregion
	}

	#endregion

	#region Resource Tile Events

	public class ResourceTileEvents
	{
		private static GameEvents.VoidEvent CommanderRecalledDelegate = () => {};
		public static event GameEvents.VoidEvent OnCommanderRecalled
		{
			add
			{
				CommanderRecalledDelegate -= value;
				CommanderRecalledDelegate += value;
			}
			remove
			{
				CommanderRecalledDelegate -= value;
			}
		}
	}

	#endregion

	#region Scout Events

	public class ScoutEvents
	{
		private static NotificationEvents.NotificationEvent ScoutSpottedDelegate = (Notification a) => {};
		/// <summary>
		/// Raised through the scout_spotted and new_scout_report entries of notificationEventMap.
		/// </summary>
		internal static void TriggerScoutSpotted(Notification note)
		{
			ScoutSpottedDelegate(note);
		}



		private static NotificationEvents.NotificationEvent ScoutReportReceivedDelegate = (Notification a) => {};
		internal static void TriggerScoutReportReceived(Notification note)
		{
			ScoutReportReceivedDelegate(note);
		}
	}

	#endregion

	#region Task Events

	public class TaskEvents
	{
		/// <summary>
		/// Task events identify the queue by QueueData.QueueType, except QueueUpdatedEvent, which
		/// hands over the whole QueueData.
		/// </summary>
		public delegate void TaskCollectedEvent(QueueData.QueueType type);
		public delegate void TaskStartedEvent(QueueData.QueueType type);
		public delegate void QueueUpdatedEvent(QueueData data);



		private static TaskCollectedEvent OnTaskCollectedDelegate = (QueueData.QueueType a) => {};
		public static event TaskCollectedEvent OnTaskCollected
		{
			add
			{
				OnTaskCollectedDelegate -= value;
				OnTaskCollectedDelegate += value;
			}
			remove
			{
				OnTaskCollectedDelegate -= value;
			}
		}
		internal static void TriggerTaskCollected(QueueData.QueueType type)
		{
			OnTaskCollectedDelegate(type);
		}



		private static TaskStartedEvent OnTaskStartedDelegate = (QueueData.QueueType a) => {};
		public static event TaskStartedEvent OnTaskStarted
		{
			add
			{
				OnTaskStartedDelegate -= value;
				OnTaskStartedDelegate += value;
			}
			remove
			{
				OnTaskStartedDelegate -= value;
			}
		}
		internal static void TriggerTaskStarted(QueueData.QueueType type)
		{
			OnTaskStartedDelegate(type);
		}



		private static QueueUpdatedEvent OnQueueUpdatedDelegate = (QueueData a) => {};
		public static event QueueUpdatedEvent OnQueueUpdated
		{
			add
			{
				OnQueueUpdatedDelegate -= value;
				OnQueueUpdatedDelegate += value;
			}
			remove
			{
				OnQueueUpdatedDelegate -= value;
			}
		}
		internal static void TriggerQueueUpdated(QueueData data)
		{
			OnQueueUpdatedDelegate(data);
		}



		private static GameEvents.VoidEvent SlotUnlockedDelegate = () => {};
		public static event GameEvents.VoidEvent OnSlotUnlocked
		{
			add
			{
				SlotUnlockedDelegate -= value;
				SlotUnlockedDelegate += value;
			}
			remove
			{
				SlotUnlockedDelegate -= value;
			}
		}
		/// <summary>
		/// Carries no slot details; subscribers learn only that an unlock happened.
		/// </summary>
		internal static void TriggerSlotUnlocked()
		{
			SlotUnlockedDelegate();
		}
	}

	#endregion
}
