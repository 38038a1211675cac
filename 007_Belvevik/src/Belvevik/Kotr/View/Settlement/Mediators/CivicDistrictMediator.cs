/*
 * Mediator for a civic district that, on every periodic update, reads the civic worker efficiency
 * from DistrictService and shows it on the district's menu as production efficiency.
 */
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
    public class CivicDistrictMediator : DistrictMediator
    {

        private CivicMediatedUi _ui;
        private CivicDistrictMenu _menu;

        public CivicDistrictMediator(string districtId, CivicMediatedUi ui) : base(districtId, ui)
        {
            _ui = ui;
            // The cast throws InvalidCastException if the UI returns any menu other than a
            // CivicDistrictMenu.
            _menu = (CivicDistrictMenu)_ui.GetMenu();  
        }

        public override void PeriodicUpdate()
        {
            _menu.SetProductionEfficiency(DistrictService.GetCivicWorkerEfficiency());
        }

    }
}
