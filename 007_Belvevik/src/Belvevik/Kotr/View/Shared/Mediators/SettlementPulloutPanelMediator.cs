/*
 * Summarises a settlement's four resource producers and the damage across five districts.
 * PeriodicUpdate gathers damaged upgrades and offline walls, prices their repair, sends the flags
 * and costs to the panel, and then refreshes the production figures. ModelUpdated refreshes
 * production only, reusing the damaged flags from the last PeriodicUpdate; the constructor runs
 * PeriodicUpdate once so those flags exist before first use. _damagedBuildings and _damagedWallIds
 * persist across updates. CollectAll harvests the districts that have produced items, and each
 * repair method calls the settlement service and then reruns PeriodicUpdate so the panel shows the
 * result at once.
 */
using System.Collections.Generic;

using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Api;

using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.View.Shared.Mediators
{
    public class SettlementPulloutPanelMediator : BaseMediator
    {
		private SettlementPulloutPanel _ui;
        /// <summary>
        /// Producers are looked up once in the constructor and reused for every production refresh
        /// and every harvest check.
        /// </summary>
        private Producer _foodProducer;
        private Producer _stoneProducer;
        private Producer _timberProducer;
        private Producer _oreProducer;
        /// <summary>
        /// Each flag is set by PeriodicUpdate and is true when that district had at least one
        /// damaged upgrade at the last check; UpdateProduction reads the four producer flags too.
        /// </summary>
        private bool _foodDamaged;
        private bool _stoneDamaged;
        private bool _timberDamaged;
        private bool _oreDamaged;
        private bool _keepDamaged;
        /// <summary>
        /// These are the five districts whose walls PeriodicUpdate checks, filled in the
        /// constructor; the keep is the only one without a producer.
        /// </summary>
        private List<string> districtIDs = new List<string>();
        // Key-> upgrade id , value-> district id
        private Dictionary<string, string> _damagedBuildings = new Dictionary<string, string>();
        // Holds wall ids
        private List<string> _damagedWallIds = new List<string>();
        /// <summary>
        /// Both bundles are rebuilt on every PeriodicUpdate. The district bundle carries the
        /// upgrade repair total as its first constructor argument, and the wall bundle carries the
        /// stone and timber totals as its third and fourth.
        /// </summary>
        private ResourceBundle _districtsBundle;
        private ResourceBundle _wallsBundle;

		public SettlementPulloutPanelMediator (SettlementPulloutPanel ui)
		{
            _ui = ui;
            _foodProducer = ProducerService.GetProducer("FOOD_PRODUCTION");
            _timberProducer = ProducerService.GetProducer("TIMBER_PRODUCTION");
            _stoneProducer = ProducerService.GetProducer("STONE_PRODUCTION");
            _oreProducer = ProducerService.GetProducer("ORE_PRODUCTION");

            districtIDs.Add(Utilities.DISTRICT_FOOD_PRODUCTION);
            districtIDs.Add(Utilities.DISTRICT_ORE_PRODUCTION);
            districtIDs.Add(Utilities.DISTRICT_STONE_PRODUCTION);
            districtIDs.Add(Utilities.DISTRICT_TIMBER_PRODUCTION);
            districtIDs.Add(Utilities.DISTRICT_KEEP);

            // PeriodicUpdate runs here so the damaged flags and both bundles are filled before any
            // ModelUpdated call reaches UpdateProduction.
            RegisterEvents ();
            PeriodicUpdate();
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();
        }

        protected override void ModelUpdated()
        {
            base.ModelUpdated();
            UpdateProduction();
        }

		public override void PeriodicUpdate ()
		{
            // Each of the five districts below follows the same steps. Every damaged upgrade adds
            // 10 to districtCost and is recorded once in _damagedBuildings against its district,
            // and the district's flag is true when its count is nonzero. For example, 3 damaged
            // food upgrades and 2 damaged keep upgrades give a districtCost of 50.
            List<string> damagedFoodUpgrades = DistrictService.GetDamagedUpgrades(Utilities.DISTRICT_FOOD_PRODUCTION);
            int districtCost = 0;
            int damagedUpgradesCost = damagedFoodUpgrades.Count * 10;
            districtCost += damagedUpgradesCost;
            for (int i = 0; i < damagedFoodUpgrades.Count; i++)
            {
                if (!_damagedBuildings.ContainsKey(damagedFoodUpgrades[i]))
                {
                    _damagedBuildings.Add(damagedFoodUpgrades[i], Utilities.DISTRICT_FOOD_PRODUCTION);
                }
            }
            _foodDamaged = (damagedUpgradesCost > 0);

            List<string> damagedStoneUpgrades = DistrictService.GetDamagedUpgrades(Utilities.DISTRICT_STONE_PRODUCTION);
            damagedUpgradesCost = damagedStoneUpgrades.Count * 10;
            districtCost += damagedUpgradesCost;
            for (int i = 0; i < damagedStoneUpgrades.Count; i++)
            {
                if (!_damagedBuildings.ContainsKey(damagedStoneUpgrades[i]))
                {
                    _damagedBuildings.Add(damagedStoneUpgrades[i], Utilities.DISTRICT_STONE_PRODUCTION);
                }
            }
            _stoneDamaged = (damagedUpgradesCost > 0);

            List<string> damagedTimberUpgrades = DistrictService.GetDamagedUpgrades(Utilities.DISTRICT_TIMBER_PRODUCTION);
            damagedUpgradesCost = damagedTimberUpgrades.Count * 10;
            districtCost += damagedUpgradesCost;
            for (int i = 0; i < damagedTimberUpgrades.Count; i++)
            {
                if (!_damagedBuildings.ContainsKey(damagedTimberUpgrades[i]))
                {
                    _damagedBuildings.Add(damagedTimberUpgrades[i], Utilities.DISTRICT_TIMBER_PRODUCTION);
                }
            }
            _timberDamaged = (damagedUpgradesCost > 0);

            List<string> damagedOreUpgrades = DistrictService.GetDamagedUpgrades(Utilities.DISTRICT_ORE_PRODUCTION);
            damagedUpgradesCost = damagedOreUpgrades.Count * 10;
            districtCost += damagedUpgradesCost;
            for (int i = 0; i < damagedOreUpgrades.Count; i++)
            {
                if (!_damagedBuildings.ContainsKey(damagedOreUpgrades[i]))
                {
                    _damagedBuildings.Add(damagedOreUpgrades[i], Utilities.DISTRICT_ORE_PRODUCTION);
                }
            }
            _oreDamaged = (damagedUpgradesCost > 0);
            List<string> damagedKeepUpgrades = DistrictService.GetDamagedUpgrades(Utilities.DISTRICT_KEEP);
            damagedUpgradesCost = damagedKeepUpgrades.Count * 10;
            districtCost += damagedUpgradesCost;
            for (int i = 0; i < damagedKeepUpgrades.Count; i++)
            {
                if (!_damagedBuildings.ContainsKey(damagedKeepUpgrades[i]))
                {
                    _damagedBuildings.Add(damagedKeepUpgrades[i], Utilities.DISTRICT_KEEP);
                }
            }
            _keepDamaged = (damagedUpgradesCost > 0);

            // A district's wall row is visible exactly when its wall is not online.
            bool foodVisible = !DistrictService.IsWallOnline(Utilities.DISTRICT_FOOD_PRODUCTION);
            bool stoneVisible = !DistrictService.IsWallOnline(Utilities.DISTRICT_STONE_PRODUCTION);
            bool timberVisible = !DistrictService.IsWallOnline(Utilities.DISTRICT_TIMBER_PRODUCTION);
            bool oreVisible = !DistrictService.IsWallOnline(Utilities.DISTRICT_ORE_PRODUCTION);
            bool keepWallVisible = !DistrictService.IsWallOnline(Utilities.DISTRICT_KEEP);
  
            int damagedWallsStone = 0;
            int damagedWallsTimber = 0;
            // Calculate Walls for each district
            foreach (string districtId in districtIDs)
            {
                // check if wall of this district is online
                bool isWallOnline = DistrictService.IsWallOnline(districtId);
                // if wall is not online
                if (!isWallOnline)
                {
                    // get upgrades built by this district
                    List<string> upgrades = DistrictService.GetBuiltUpgrades(districtId, true);
                    // Any built upgrade whose id contains "wall", in any letter case, counts as
                    // one of the district's walls.
                    List<string> builtWalls = new List<string>();
                    foreach (string upgradeId in upgrades)
                    {
                        if (upgradeId.ToLower().Contains("wall"))
                        {
                            builtWalls.Add(upgradeId);
                        }
                    }

                    if (builtWalls.Count > 0)
                    {
                        // After the default string sort, the last id is taken as the latest wall;
                        // for example, WALL_1 and WALL_2 give WALL_2.
                        builtWalls.Sort();
                        string latestWall = builtWalls[builtWalls.Count - 1];
                        // Each district keeps at most one tracked wall. When a new latest wall
                        // appears, the wall just below it is removed from both tracking
                        // collections before the new one is added.
                        if (!_damagedWallIds.Contains(latestWall))
                        {
                            if (builtWalls.Count > 1)
                            {
                                string secondLastWall = builtWalls[builtWalls.Count - 2];
                                if (_damagedWallIds.Contains(secondLastWall)) {
                                    _damagedWallIds.Remove(secondLastWall);
                                    _damagedBuildings.Remove(secondLastWall);
                                }
                            }

                            _damagedWallIds.Add(latestWall);
                            _damagedBuildings.Add(latestWall, districtId);
                        }

                        // Cost is added for every offline wall on each update, whether or not it
                        // was newly tracked, and uses integer division. A StoneCost of 1000 adds
                        // 25, while a StoneCost of 30 adds 0.
                        damagedWallsStone += DistrictService.GetUpgrade(districtId, latestWall).StoneCost / 40;
                        damagedWallsTimber += DistrictService.GetUpgrade(districtId, latestWall).TimberCost / 40;

                    }
                }
            }

            _districtsBundle = new ResourceBundle(districtCost, 0, 0, 0, 0, 0);
            _wallsBundle = new ResourceBundle(0, 0, damagedWallsStone, damagedWallsTimber, 0, 0);

            // Current resources are read fresh on each update and sent along with the two cost
            // bundles.
            _ui.UpdateDistrictsAndWalls(
                _foodDamaged, foodVisible,
                _stoneDamaged, stoneVisible,
                _timberDamaged, timberVisible,
                _oreDamaged, oreVisible,
                _keepDamaged, keepWallVisible,
                _districtsBundle, _wallsBundle,
                SettlementService.GetCurrentResources());
            UpdateProduction();
        }

        /// <summary>
        /// Produced totals are truncated to int; caps and rates are passed unchanged, each with the
        /// damaged flag from the last PeriodicUpdate.
        /// </summary>
        private void UpdateProduction()
        {
            _ui.UpdateProductionDetails (
                    (int)_timberProducer.GetTotalProduced(), _timberProducer.GetTotalCap(), _timberProducer.GetItemProductionRate(), _timberDamaged,
                    (int)_stoneProducer.GetTotalProduced(), _stoneProducer.GetTotalCap(), _stoneProducer.GetItemProductionRate(), _stoneDamaged,
                    (int)_oreProducer.GetTotalProduced(), _oreProducer.GetTotalCap(), _oreProducer.GetItemProductionRate(), _oreDamaged,
                    (int)_foodProducer.GetTotalProduced(), _foodProducer.GetTotalCap(), _foodProducer.GetItemProductionRate(), _foodDamaged
            );
        }

        public void CollectAll ()
        {
            // Each district with produced items above zero gets a harvest amount of 1. The keep
            // has no producer and is never included, and the service is not called when nothing is
            // ready.
            Dictionary<string, int> districtHarvestAmounts = new Dictionary<string, int>();
            if (_foodProducer.GetProducedItems() > 0f)
            {
                districtHarvestAmounts.Add(Utilities.DISTRICT_FOOD_PRODUCTION, 1);
            }
            if (_stoneProducer.GetProducedItems() > 0f)
            {
                districtHarvestAmounts.Add(Utilities.DISTRICT_STONE_PRODUCTION, 1);
            }
            if (_timberProducer.GetProducedItems() > 0f)
            {
                districtHarvestAmounts.Add(Utilities.DISTRICT_TIMBER_PRODUCTION, 1);
            }
            if (_oreProducer.GetProducedItems() > 0f)
            {
                districtHarvestAmounts.Add(Utilities.DISTRICT_ORE_PRODUCTION, 1);
            }
            if (districtHarvestAmounts.Count > 0)
            {
                DistrictService.HarvestDistricts(districtHarvestAmounts);
            }
        }

        public void RepairBuildings()
        {
            SettlementService.RepairAllBuildings();
            // Rerunning PeriodicUpdate straight away recomputes the damage flags and costs after
            // the repair request.
            PeriodicUpdate();
        }

        public void RepairWalls()
        {
            SettlementService.RepairAllWalls();
            PeriodicUpdate();
        }
    }
}
