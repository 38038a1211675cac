/*
 * Shows how much research time is left for one equipment item. Each periodic update scans the
 * pending research tasks for the item id given at construction and passes the result to the popup.
 */
using System;
using System.Collections.Generic;

using Belvevik.Kotr.View.Mediators;

namespace Belvevik.Kotr.View.Shared.Mediators
{
	public class ResearchingEquipmentPopupMediator : BaseMediator
	{
		private ResearchingEquipmentPopup	_ui;
		private int							_equipmentId;

		public ResearchingEquipmentPopupMediator (ResearchingEquipmentPopup ui, int equipmentId)
		{
			_ui = ui;
			_equipmentId = equipmentId;
		}

		public override void RegisterEvents ()
		{
			base.RegisterEvents ();
		}

		public override void PeriodicUpdate ()
		{
			int timeRemaining = 0;
			List<Model.PendingTask> list = MilitaryService.GetPendingResearch ();
			foreach (Model.PendingTask task in list)
			{
                if (task.ItemId == _equipmentId)
                {
					// The value is Progress times Duration, truncated to an int. For example, 0.25
					// × 120 gives 30. If several tasks match, the last one wins; if none match,
					// the popup gets 0.
					timeRemaining = (int) (task.Progress * task.Duration);
                }
			}
			_ui.SetTimeRemaining (timeRemaining);
		}
    }
}
