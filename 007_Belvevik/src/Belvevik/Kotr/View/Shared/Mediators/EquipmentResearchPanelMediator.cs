/*
 * Serves an equipment research panel. It forwards queries and research or speedup requests to the
 * military and settlement services, and turns troop-spawn, research-complete and task events into
 * panel notifications. RegisterEvents also fills the troop selector once. PeriodicUpdate pushes
 * the researcher queue each tick. The free and collectable slot counts are both derived from that
 * same queue, in which items with zero time remaining count as collectable.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;

#endregion

namespace Belvevik.Kotr.View.Shared.Mediators
{
	/// <summary>
	///     Event Listeners for Equipment Research Panels
	/// </summary>
	public partial class EquipmentResearchPanelMediator : BaseMediator
	{
		#region Data

		private EquipmentResearchPanel _ui;

		#endregion
		#region Constructor

		/// <summary>
		///     Create an EquipmentResearchPanelMediator for a View
		/// </summary>
		/// <param name="ui">EquipmentResearchPanel to facilitate events for</param>
		public EquipmentResearchPanelMediator(EquipmentResearchPanel ui)
		{
			_ui = ui;
		}

		#endregion

		#region Public Members

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			MilitaryEvents.OnTroopsSpawned += OnSpawnComplete;
			MilitaryEvents.OnUnitEquipmentResearched += OnEquipmentResearchComplete;

			// A collected task is reported to the panel as the speedup response and a started task
			// as the research response. The queue type argument is not checked, so tasks from any
			// queue trigger them.
			TaskEvents.OnTaskCollected += TaskCompleted;
			TaskEvents.OnTaskStarted += TaskStarted;

			// Update troop selector
			_ui.UpdateTroopSelector(MilitaryService.GetTroopPool(true));
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			TaskEvents.OnTaskCollected -= TaskCompleted;
			TaskEvents.OnTaskStarted -= TaskStarted;

			MilitaryEvents.OnTroopsSpawned -= OnSpawnComplete;
			MilitaryEvents.OnUnitEquipmentResearched -= OnEquipmentResearchComplete;
		}

		public override void PeriodicUpdate()
		{
			base.PeriodicUpdate();
			_ui.UpdatePendingEquipmentResearch(SettlementService.GetQueueData().ResearcherQueue);
		}

		private void TaskCompleted(QueueData.QueueType type) {
			_ui.NotifyEquipmentSpeedupResponse();
		}

		private void TaskStarted(QueueData.QueueType type) {
			_ui.NotifyEquipmentResponse();
		}

		private void OnSpawnComplete(int unitId, int count)
		{
			_ui.UpdateTroopSelector(
				MilitaryService.GetTroopPool(true));
		}

		public UnitSpec GetUnitSpecFromId(int unitId)
		{
			return MilitaryService.GetUnitSpec(unitId);
		}

		/// <summary>
		/// Keeps only units with at least one base equipment, in input order. For units A, B and C
		/// where only B has base equipment, the result is [B].
		/// </summary>
		public List<UnitInfo> GetUnitsWithEquipment(List<UnitInfo> units)
		{
			var allowed_ids = new List<UnitInfo>(units.Count);
			for (int i = 0; i < units.Count; i++)
			{
				if (HasUnitEquipment(units[i].Id))
				{
					allowed_ids.Add(units[i]);
				}
			}
			return allowed_ids;
		}

		/// <summary>
		/// True when the unit has at least one equipment chain to research.
		/// </summary>
		private bool HasUnitEquipment(int unitId)
		{
			return MilitaryService.GetBaseEquipmentForUnit(unitId).Count > 0;
		}

		public Resources GetKingdomResources() {
			return SettlementService.GetCurrentResources();
		}
		
		/// <summary>
		/// Looks up the research task by equipment id and asks the settlement service to speed it
		/// up on the RESEARCHER queue.
		/// </summary>
		public void SpeedupResearch(int equipmentId) {
			var item = SettlementService.GetQueueData().GetResearchTaskById(equipmentId);
			SettlementService.SpeedupQueueItem(QueueData.QueueType.RESEARCHER, item);
		}

		public void StartResearchingEquipment(int equipmentId)
		{
			MilitaryService.ResearchEquipment(equipmentId);
		}

		public int GetSpeedupCost(int equipmentId) {
			return MilitaryService.GetResearchSpeedupCost(equipmentId);
		}

		private void OnEquipmentResearchComplete(int equipmentId)
		{
			_ui.NotifyEquipmentComplete(equipmentId);
		}

		/// <summary>
		///     Get the Queue Item for the specified unit type
		/// </summary>
		public QueueItem GetQueueItem(int equipmentId)
		{
			// Only queue items whose ItemType is 1 are matched against the equipment id. The first
			// match is returned, or null when none is queued.
			List<QueueItem> researchQueue = SettlementService.GetQueueData().ResearcherQueue;
			foreach (QueueItem item in researchQueue)
			{
				if (item.ItemType != 1) continue;

				if (item.ItemId == equipmentId) return item;
			}
			return null;
		}

		public Equipment GetEquipmentFromId(int equipmentId)
		{
			return MilitaryService.GetEquipmentFromId(equipmentId);
		}
		
		/// <summary>
		/// Number of free research slots
		/// </summary>
		public int GetFreeSlotsCount()
		{
			// Queued items still take a slot even when finished. With 3 researchers and 2 queued
			// items, one of them done, this gives 1 free slot.
			var queue = SettlementService.GetQueueData();
			return queue.NumResearchers - queue.ResearcherQueue.Count;
		}
		/// <summary>
		/// Total number of upgradeslots that are done with research
		/// </summary>
		public int GetCollectSlotsCount()
		{
			var queue = SettlementService.GetQueueData();
			// Counts queue items whose TimeRemaining is exactly 0; queue times [0, 120, 0] give 2.
			int collectableResearchTasks = 0;
			for (int i = 0; i < queue.ResearcherQueue.Count; i++)
			{
				var item = queue.ResearcherQueue[i];
				if (item.TimeRemaining == 0)
				{
					collectableResearchTasks++;
				}
			}
			return collectableResearchTasks;
		}
		#endregion
	}
}
