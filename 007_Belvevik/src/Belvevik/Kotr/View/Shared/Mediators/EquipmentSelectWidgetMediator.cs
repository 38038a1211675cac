/*
 * Serves an equipment select widget. Lookups about equipment, research state and unit stats pass
 * straight through to the military service. Research completion refreshes the widget's unlocked
 * equipment before announcing the finished item. RegisterEvents performs the first
 * unlocked-equipment refresh, PeriodicUpdate pushes the researcher queue, and unlock checks follow
 * the widget's current UnitId.
 */
#region

using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Server.Api;
using UnityEngine;

#endregion

namespace Belvevik.Kotr.View.Shared.Mediators
{
	/// <summary>
	///     Event Listeners for Equipment Select Widgets
	/// </summary>
	public class EquipmentSelectWidgetMediator : BaseMediator
	{
		#region Data

		private EquipmentSelectWidget _ui;

		#endregion
		#region Constructor

		/// <summary>
		///     Create an EquipmentSelectWidgetMediator for a View
		/// </summary>
		/// <param name="ui">EquipmentSelectWidget to facilitate events for</param>
		public EquipmentSelectWidgetMediator(EquipmentSelectWidget ui)
		{
			_ui = ui;
		}
		#endregion
		#region Public Members

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			MilitaryEvents.OnUnitEquipmentResearched += OnEquipmentResearchComplete;
			// initial refresh
			UpdateUnlockedEquipment();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			MilitaryEvents.OnUnitEquipmentResearched -= OnEquipmentResearchComplete;
		}

		public override void PeriodicUpdate()
		{
			_ui.UpdatePendingEquipmentResearch(SettlementService.GetQueueData().ResearcherQueue);
		}

		public List<Equipment> GetEquipmentForTroop(int unitId, EquipmentType equipmentType)
		{
			return MilitaryService.GetEquipmentForTroop(unitId, equipmentType);
		}

		private void UpdateUnlockedEquipment()
		{
			_ui.UpdateUnlockedEquipment();
		}

		public Equipment GetEquipmentFromId(int equipmentId)
		{
			return MilitaryService.GetEquipmentFromId(equipmentId);
		}

		public int GetMaxEquipmentWeightForUnit(int unitId)
		{
			return MilitaryService.GetUnitSpec(unitId).EquipmentPoints;
		}

		public int GetEquipmentLevelFromId(int unitId)
		{
			return MilitaryService.GetEquipmentLevelFromId(unitId);
		}

		private void OnEquipmentResearchComplete(int equipmentId)
		{
			// The unlocked list is refreshed before the notification, so the widget already holds
			// the new state when it handles the finished item.
			UpdateUnlockedEquipment();
			_ui.NotifyEquipmentComplete(equipmentId);
		}

		public bool IsEquipmentResearching(int equipmentId)
		{
			return MilitaryService.IsEquipmentResearching(equipmentId);
		}

		/// <summary>
		/// Scans pending research for entries with Itemtype 1 and this id and returns their
		/// Progress. An item not in pending research reads 0, the same as one at zero progress.
		/// </summary>
		public float GetEquipmentResearchProgress(int equipmentId)
		{
			List<PendingTask> pendings = MilitaryService.GetPendingResearch();
			foreach (PendingTask item in pendings)
			{
				if (item.Itemtype != 1) continue;

				if (item.ItemId == equipmentId) return item.Progress;
			}
			return 0f;
		}


		public UnitStats GetUnitStatsWithEquipment(int unitId, List<int> assignedEquipment)
		{
			return MilitaryService.GetUnitStatsWithEquipment(unitId, assignedEquipment);
		}

		/// <summary>
		/// Unlocked ids are read for the widget's current UnitId rather than from the equipment, so
		/// the answer changes when the widget switches units.
		/// </summary>
		public bool IsUnlocked(int equipmentId)
		{
			var unlocked = MilitaryService.GetUnlockedEquipmentIds(_ui.UnitId);
			return unlocked.Contains(equipmentId);
		}
		
		/// <summary>
		/// Upgradeable means the prerequisite is unlocked and this item is not. With unlocked ids
		/// {11}, equipment 12 requiring 11 is upgradeable; with {11, 12} it no longer is.
		/// </summary>
		public bool IsUpgradeable(Equipment equipment)
		{
			return IsUnlocked(equipment.PreReqId) && !IsUnlocked(equipment.Id);
		}

		#endregion
	}
}
