/*
 * Mediator for the civic panel footer that calls SetAll on the panel at each periodic update,
 * passing values written in this class rather than read from a service.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Settlement.UI.API;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
    public class CivicPanelMediator : Belvevik.Kotr.View.Mediators.BaseMediator
    {
        private Belvevik.Kotr.View.Settlement.UI.API.ICivicPanel _ui;

        public CivicPanelMediator(Belvevik.Kotr.View.Settlement.UI.API.ICivicPanel ui)
        {
            _ui = ui;
        }

        private void SetFooterData()
        {
            float percent = 0f;
            _ui.SetAll(percent, 0, 0, 0);
        }

        public override void PeriodicUpdate()
        {
            SetFooterData();
        }
    }
}
