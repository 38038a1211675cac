/*
 * Base mediator for settlement districts, used by the civic, military and producer district
 * mediators. The constructor attaches listeners for the district menu being shown or dismissed and
 * subscribes to the static upgrade-started and upgrade-collected events; OnDestroy removes those
 * subscriptions. Each event handler acts only when the event's district id matches this mediator's
 * id, then refreshes the UI cards. The two building-info getters walk the service's display tree,
 * build one BuildingStatus per upgrade spec and keep only the states that belong in that list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Settlement.UI.API;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Events;

namespace Belvevik.Kotr.View.Settlement.Mediators
{

    public abstract class DistrictMediator : Belvevik.Kotr.View.Mediators.BaseMediator
    {

        /// <summary>
        /// Every district mediator receives every district's events, so this id filters out events
        /// meant for other districts.
        /// </summary>
        protected string _districtId;
        private DistrictMediatedUi _districtUi;

        public DistrictMediator(string districtId, DistrictMediatedUi ui)
        {
            _districtId = districtId;
            _districtUi = ui;
            _districtUi.AddMenuDisplayedListener(DistrictMenuDisplayed);
            _districtUi.AddMenuDismissedListener(DistrictMenuDismissed);

            // These are static events, so if they are not removed in OnDestroy they keep a
            // reference to this mediator and keep calling it after its UI is gone.
            DistrictEvents.OnUpgradeStarted += HandleUpgradeDistrictResponse;
            DistrictEvents.OnUpgradeCollected += HandleUpgradeDistrictCompleteResponse;
        }


        public override void OnDestroy()
        {
            DistrictEvents.OnUpgradeStarted -= HandleUpgradeDistrictResponse;
            DistrictEvents.OnUpgradeCollected -= HandleUpgradeDistrictCompleteResponse;
            base.OnDestroy();
        }

        /// <summary>
        /// The upgrade arrives as a numeric id and is turned into its name through DistrictService
        /// before it reaches the UI.
        /// </summary>
        private void HandleUpgradeDistrictResponse(string districtId, int upgradeId)
        {
            if (districtId == _districtId)
            {
                string upgradeIdString = DistrictService.GetUpgradeName(districtId, upgradeId);

                _districtUi.OnNetworkRequestComplete(districtId, upgradeIdString);
                _districtUi.UpdateCards();

            }
        }


        private void HandleUpgradeDistrictCompleteResponse(string districtId, string upgradeId)
        {
            if (districtId == _districtId)
            {
                _districtUi.RefreshOverlays();
                _districtUi.UpdateCards();
            }
        }

        /// <summary>
        /// Left empty, so a subclass that calls base.ModelUpdated gets no district-level work from
        /// it.
        /// </summary>
        protected override void ModelUpdated()
        {
        }

        public void SendUpgradeEvent(string districtId, string upgradeID)
        {
            DistrictService.UpgradeDistrict(districtId, upgradeID);
        }

        /// <summary>
        /// Holds one building card: the upgrade id, its district, whether it is a higher level
        /// rather than a root level, and the state that decides which list it appears in.
        /// </summary>
        [Serializable]
        public class BuildingStatus
        {
            [Serializable]
            public enum State
            {
                Locked,
                EmptyPlot,
                Upgradeable,
                InProgress,
                NotEnoughResources,
                Completed
            }

            public UnityEngine.Vector3 position;
            public State state;
            public string ID;
            public string districtID;
            public bool isUpgrade;
        }

        /// <summary>
        /// Replaces the passed spec with the latest upgradable level for its id. It adds nothing
        /// when the service is missing or no such level exists; otherwise it adds one card.
        /// Example: not in progress, not locked and at level 0 gives EmptyPlot; level 2 of 3 gives
        /// Upgradeable; level 3 of 3 leaves the initial Locked; locked with the upgrade owned gives
        /// Completed.
        /// </summary>
        private void CreateBuildingOptions(UpgradeQuery spec, List<BuildingStatus> list)
        {
            if (this.DistrictService == null)
            {
                return;
            }

            spec = (UpgradeQuery)this.DistrictService.GetLatestUpgradableLevel(_districtId, spec.Id);

            if (spec == null)
            {
                return;
            }

            var status = new BuildingStatus
            {
                state = BuildingStatus.State.Locked,
                ID = spec.Id,
                districtID = _districtId
            };

            string rootLevelId = DistrictService.GetRootLevelId(spec.Id);
            bool hasUpgrade = DistrictService.HasUpgrade(_districtId, spec.Id);
            var lockedUpgrades = DistrictService.GetLockedUpgrades(_districtId);
            var activeUpgradeIds = DistrictService.GetActiveUpgradeIds(_districtId);
            var damagedUpgrades = DistrictService.GetDamagedUpgrades(_districtId);
            // A spec counts as locked if it is locked itself, if it is damaged, or if its root
            // level is damaged.
            var isLocked = lockedUpgrades.Contains(spec.Id) || damagedUpgrades.Contains(spec.Id) || damagedUpgrades.Contains(rootLevelId);
            status.isUpgrade = rootLevelId != spec.Id;

            bool isInProgress = false;
            // The id being listed as active is not enough on its own; a pending task whose upgrade
            // name equals this spec's id must also exist.
            if (activeUpgradeIds.Contains(spec.Id))
            {
                // There may be multiple UpgradeQueries for a given root ID and it might not be this one so we want to check if they match
                foreach (PendingTask upgradeTask in DistrictService.GetActiveUpgrades(_districtId))
                {
                    if (DistrictService.GetUpgradeName(_districtId, upgradeTask.ItemId) == spec.Id)
                    {
                        isInProgress = true;
                        break;
                    }
                }
            }

            if (isInProgress)
            {
                status.state = BuildingStatus.State.InProgress;
            }
            else if (!isLocked)
            {
                if (DistrictService.GetCurrentLevel(_districtId, spec.Id) == 0)
                {
                    status.state = BuildingStatus.State.EmptyPlot;
                }
                else if (DistrictService.GetCurrentLevel(_districtId, spec.Id) != DistrictService.GetLevelCount(_districtId, spec.Id))
                {
                    status.state = BuildingStatus.State.Upgradeable;
                }
            }
            else if (hasUpgrade)
            {
                status.state = BuildingStatus.State.Completed;
            }
            else if (!isLocked)
            {
                status.state = BuildingStatus.State.NotEnoughResources;
            }

            list.Add(status);
        }

        /// <summary>
        /// Keeps only the InProgress and Locked cards; every other state is removed.
        /// </summary>
        public List<BuildingStatus> GetActiveBuildingInfo()
        {

            List<BuildingStatus> result = new List<BuildingStatus>();
            List<List<UpgradeQuery>> tree = DistrictService.GetDisplayTree(_districtId);

            //Create a building card for each upgrade spec
            foreach (List<UpgradeQuery> upgradeGroup in tree)
            {
                foreach (UpgradeQuery spec in upgradeGroup)
                {
                    CreateBuildingOptions(spec, result);
                }
            }

            //We don't want to show cards for buildings with no state
            for (int i = result.Count - 1; i >= 0; i--)
            {
                if (result[i].state != BuildingStatus.State.InProgress &&
                    result[i].state != BuildingStatus.State.Locked)
                    result.RemoveAt(i);
            }

            return result;
        }

        private void DistrictMenuDisplayed(string districtId)
        {
            _districtUi.OnDistrictShow();
        }

        /// <summary>
        /// Keeps the cards that can be acted on: EmptyPlot, Upgradeable and NotEnoughResources. The
        /// whole tree is queried again rather than shared with GetActiveBuildingInfo.
        /// </summary>
        public List<BuildingStatus> GetBuildingInfo()
        {

            List<BuildingStatus> result = new List<BuildingStatus>();
            List<List<UpgradeQuery>> tree = DistrictService.GetDisplayTree(_districtId);
            //Create a building card for each upgrade spec
            foreach (List<UpgradeQuery> upgradeGroup in tree)
            {
                foreach (UpgradeQuery spec in upgradeGroup)
                {
                    CreateBuildingOptions(spec, result);
                }
            }

            //We don't want to show cards for buildings with no state
            for (int i = result.Count - 1; i >= 0; i--)
            {
                if (result[i].state != BuildingStatus.State.EmptyPlot &&
                    result[i].state != BuildingStatus.State.Upgradeable &&
                    result[i].state != BuildingStatus.State.NotEnoughResources)
                    result.RemoveAt(i);
            }

            return result;
        }

        private void DistrictMenuDismissed()
        {
            _districtUi.OnDistrictHide();
        }

    }
}
