/*
 * Mediator for a resource-producing district. The constructor looks up the producer with the
 * district id, connects the menu's collect button, subscribes to the harvest event and fills the
 * menu at once. The collect button sends a harvest request for this producer and plays the effect
 * immediately; the amount gained is shown later, when the matching harvest event arrives. Each
 * periodic update rereads production rate, progress, the produced total against the cap, and
 * defender status.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Settlement.UI;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
    public class ProducerDistrictMediator : DistrictMediator
    {

        private ProducerMediatedUi _ui;
        private Belvevik.Kotr.Service.Producer _producer;
        private string _producerId;
        private ProducerDistrictMenu _producerDistrictMenu;

        public ProducerDistrictMediator(string producerId, ProducerMediatedUi ui) : base(producerId, ui)
        {
            _ui = ui;
            _producer = ProducerService.GetProducer(producerId);
            _producerId = producerId;
            _producerDistrictMenu = (ProducerDistrictMenu)_ui.GetMenu();
            _producerDistrictMenu.SetCollectButtonHandler(CollectResources);
            DistrictEvents.OnDistrictsHarvested += HandleHarvestResponse;
            ModelUpdated();
        }

        public override void OnDestroy()
        {
            DistrictEvents.OnDistrictsHarvested -= HandleHarvestResponse;
            base.OnDestroy();
        }

        /// <summary>
        /// A harvest result can cover several districts; only the entry keyed by this producer's id
        /// is shown.
        /// </summary>
        private void HandleHarvestResponse(HarvestData result)
        {
            foreach (string key in result.HarvestAmounts.Keys)
            {       
                if (key == _producerId)
                {
                    _ui.ShowResourceGain(result.HarvestAmounts[key]);
                    break;
                }
            }
        }

        /// <summary>
        /// Does nothing while no items have been produced. The request maps this producer's id to
        /// 1, and the effect plays without waiting for the server response.
        /// </summary>
        private void CollectResources()
        {
            if (_producer.GetProducedItems() > 0)
            {
                Dictionary<string, int> harvestMap = new Dictionary<string, int>();
                harvestMap.Add(_producerId, 1);
                DistrictService.HarvestDistricts(harvestMap);
                _ui.ShowHarvestEffect();
            }
        }

        protected override void ModelUpdated()
        {
            base.ModelUpdated();

            // Determine whether or not the defense commander should be displayed.
            bool showDefenseCommander = false;
            Dictionary<string, CommanderData> defenseCommanders = DefenseService.GetDefendingCommanders();
            // A defender is shown when the defense service lists a commander under this producer's
            // id.
            if (defenseCommanders != null && defenseCommanders.ContainsKey(_producerId))
            {
                showDefenseCommander = true;
            }

            _producerDistrictMenu.ShowDefended(showDefenseCommander);
            _producerDistrictMenu.SetPerHourRate(_producer.GetItemProductionRate());
            _producerDistrictMenu.SetProgress((float)_producer.GetProductionProgress());
            // The total produced is cast to int before it is shown.
            _producerDistrictMenu.SetProducedAndCap((int)_producer.GetTotalProduced(), _producer.GetTotalCap());
        }

        public override void PeriodicUpdate()
        {
            ModelUpdated();
        }
    }
}
