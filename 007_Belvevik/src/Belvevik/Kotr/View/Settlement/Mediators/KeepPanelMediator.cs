/*
 * Mediator for the keep panel footer. On each periodic update it reads recruitment data from
 * MilitaryService and passes the panel the first task's progress, the number of troops recruiting
 * and the total time remaining.
 */
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Settlement.UI.API;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
    public class KeepPanelMediator : Belvevik.Kotr.View.Mediators.BaseMediator
    {
        private Belvevik.Kotr.View.Settlement.UI.API.IKeepPanel _ui;

        public KeepPanelMediator(Belvevik.Kotr.View.Settlement.UI.API.IKeepPanel ui)
        {
            _ui = ui;
            
        }    

        private void SetFooterData()
        {
            // A null remaining time is sent as 0. Progress comes from the first recruitment task
            // only, and stays 0 when there are no tasks.
            long? timeRemaining = MilitaryService.GetTotalRecruitmentTimeRemaining();
            float progress = 0f;
            if (MilitaryService.CurrentRecruitmentTasks().Count > 0)
            {
				progress = MilitaryService.CurrentRecruitmentTasks()[0].PercentComplete;
            }

            _ui.SetAll(0, 
                progress, 
				MilitaryService.GetTotalTroopsRecruiting(),
                timeRemaining.HasValue ? timeRemaining.Value : 0L);
        }

        public override void PeriodicUpdate()
        {
            SetFooterData();
        }
    }
}
