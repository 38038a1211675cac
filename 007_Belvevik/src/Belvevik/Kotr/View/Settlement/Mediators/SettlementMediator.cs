/*
 * Keeps the settlement view's upgrade display in step with the server model. The constructor
 * requests battle and scout reports, then fetches and caches the upgrade tree of every UI district
 * before subscribing to upgrade-collected and task-started events. Each event rebuilds a flat list
 * of upgrade holders from the cached trees and hands it to the SettlementManager, and a collected
 * upgrade also triggers its effect. OnDestroy must run to remove both subscriptions.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using static Belvevik.Kotr.Model.QueueData;
using Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.View.Settlement.UI;
using Belvevik.Shared.Utility;
using UnityEngine;
using UpgradeConfig = Belvevik.Kotr.Services.ClientConfig.UpgradeConfig;

namespace Belvevik.Kotr.View.Settlement.Mediators
{
    // This is the main mediator of the Settlement VIEW. It builds the upgrade tree of every district and keeps the
    // settlement UI up to date with the current upgrades when upgrades are started or collected.
    public class SettlementMediator : BaseMediator
    {
        //Public Values
        public static float KEEP_ALIVE_SECONDS = 30; // How often to send a keep-alive message to server 

        //Private Values
        private SettlementManager _ui;
        /// <summary>
        /// Cache of upgrade trees by district id, filled only through GetUpgradeTree. Each tree is
        /// a list of branches, and each branch is an ordered list of upgrades.
        /// GetCurrentUpgradesInOrder walks only the trees cached here.
        /// </summary>
        Dictionary<string, List<List<UpgradeQuery>>> _upgradeTrees = new Dictionary<string, List<List<UpgradeQuery>>>();

        /// <summary>
        /// One entry in the list passed to SettlementManager.CheckUpgrades, describing an upgrade
        /// to show and its state.
        /// </summary>
        public class UpgradeHolder
        {
            public string districtID;
            public string upgradeID;
            public bool isPending;
            public bool isResearch;
            public bool justAdded;

        }

        public SettlementMediator(SettlementManager ui)
        {
            _ui = ui;

            // Get the Reports
            BattleService.LoadBattleReports(0, 50);
            ScoutingService.LoadScoutReports();

            BuildUpgradeTrees();

            RegisterEvents();
        }

        private void BuildUpgradeTrees()
        {
            var districts = ClientSingleton.Instance.UiModel.GetUiDistricts();
            foreach (var district in districts)
            {
                // The UI district named "DEFENSES" is cached under the id "DEFENCES", and every
                // other district under its own name.
                if( district.Name.Equals(  "DEFENSES" ) ) 
                {
                    GetUpgradeTree("DEFENCES");
                }                
                else
                {
                    GetUpgradeTree(district.Name);
                }
            }
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();

            // These are static events, so the matching removals in OnDestroy keep a destroyed
            // mediator from still being called.
            DistrictEvents.OnUpgradeCollected += HandleUpgradeComplete;
            TaskEvents.OnTaskStarted += HandleUpgradeStarted;
        }

        public override void OnDestroy()
        {
            DistrictEvents.OnUpgradeCollected -= HandleUpgradeComplete;
            TaskEvents.OnTaskStarted -= HandleUpgradeStarted;
            base.OnDestroy();
        }

        /// <summary>
        /// Only BUILDER queue tasks refresh the upgrade display; other queue types are ignored.
        /// </summary>
        private void HandleUpgradeStarted(QueueData.QueueType type)
        {
            if( type == QueueData.QueueType.BUILDER )
            {
                _ui.CheckUpgrades( GetCurrentUpgradesInOrder() );
            }
        }

        private void HandleUpgradeComplete(string districtId, string upgradeId)
        {
            // The display is refreshed before the effect for the collected upgrade is added.
            _ui.CheckUpgrades( GetCurrentUpgradesInOrder() );
            _ui.AddUpgradeEffect(upgradeId);
        }


        public List<List<UpgradeQuery>> GetUpgradeTree( string districtID )
        {
            if( _upgradeTrees.ContainsKey(districtID) )
            {
                return _upgradeTrees[districtID];
            }

            List<List<UpgradeQuery>> tree = DistrictService.GetUpgradeTree(districtID);
            // Reached only when the key is absent, so Add cannot hit a duplicate key.
            _upgradeTrees.Add(districtID, tree);

            return tree;
        }

        /// <summary>
        /// Within each district, branches and upgrades are walked in order. The first upgrade of
        /// the first branch is examined, but the first upgrade of every later branch is skipped,
        /// and skipped entries do not advance count. For branches [A,B,C,D] and [A2,E,F,G,H], A
        /// gets count 0 and D gets 3, while A2 is skipped and E gets 0. With mid set and nothing
        /// owned, the result is A,B,C,E,F,G, and with high set it is every upgrade except A2.
        /// </summary>
        public List<UpgradeHolder> GetCurrentUpgradesInOrder( bool high = false, bool mid = false )
        {

            List<UpgradeHolder> upgrades = new List<UpgradeHolder>();
            
            foreach (var pair in _upgradeTrees)
            {
                UpgradeQuery prev = null;
                foreach (var branch in pair.Value)
                {

                    bool first = true;
                    int count = 0;
                    foreach (var upgrade in branch)
                    {
                        
                        if (first)
                        {
                            if (prev == null)
                            {
                                prev = upgrade;
                                first = false;
                            }
                            else
                            {
                                first = false;
                                continue;
                            }
                        }
                        
                        // Pending means the upgrade id is among the district's active upgrades.
                        bool pending = DistrictService.GetActiveUpgradeIds(pair.Key).Contains(upgrade.Id);
                       
                        if (pending || DistrictService.HasUpgrade(pair.Key, upgrade.Id) || high || ( mid && count <= 2 ) )
                        {
                            var localHolder = new UpgradeHolder();
                            // An upgrade counts as research when its root level id differs from
                            // its own id.
                            localHolder.isResearch = ( DistrictService.GetRootLevelId(upgrade.Id) != upgrade.Id );
                            localHolder.districtID = pair.Key;
                            localHolder.upgradeID = upgrade.Id;
                            localHolder.isPending = pending;

                            upgrades.Add(localHolder);
                        }
                        
                        count ++;
                    }

                }

            }
            return upgrades;
        }
                      

        public bool IsFinalUpgrade( UpgradeConfig upgrade)
        {
            // The district is derived from the upgrade's name, not passed in.
            return DistrictService.IsFinalUpgrade(
                DistrictService.GetDistrictIdFromUpgradeId(upgrade.Name),
                upgrade.Name);
        }


        public void KeepAliveSessionTracker()
        {
            // KEEP_ALIVE_SECONDS holds the 30 second interval, but this method does no timing
            // itself and only reports the session.
            AccountsService.TrackSession();
        }

        public void HandleHighMediumRealSetting(bool high, bool mid)
        {
            // high shows every upgrade, and mid adds the first three examined upgrades of each
            // branch, as in GetCurrentUpgradesInOrder.
            _ui.CheckUpgrades(GetCurrentUpgradesInOrder(high, mid));
        }
    }
}
