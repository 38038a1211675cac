/*
 * Keeps a watchtower UI in step with the player's watchtower district: its position and radius on
 * the map, current and next level, upgrade time, progress and gold cost. The UI calls back into
 * StartUpgrade and SpeedupUpgrade. Upgrade-started, upgrade-collected and grid-loaded events bring
 * results back to the UI. RefreshWatchTowerUI, run on each periodic update and by ManualRefresh,
 * reads all values. It caches position and radius, so the map marker is redrawn only when one of
 * them changes. _speedUpStarted links a gold speedup the player paid for to a later collection
 * event.
 */
using System;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.WorldMap.UI.API;
using Belvevik.Kotr.View.WorldMap.UI;
using System.Collections.Generic;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.View.WorldMap.Mediators
{
    public class WatchTowerMediator : BaseMediator
    {
        protected IWatchTowerUI _ui;
		
		/// <summary>
		/// Set only when SpeedupUpgrade sends a speedup, and cleared once a collection event finds
		/// no watchtower item left in the builder queue.
		/// </summary>
		bool _speedUpStarted;
		/// <summary>
		/// Last position and radius sent to the UI; a null point forces the next refresh to send
		/// them again.
		/// </summary>
		MapPoint _cachedPoint;
		float _cachedRadius;

        public WatchTowerMediator(IWatchTowerUI ui)
        {
            _ui = ui;
            _ui.AddCallbackForStartUpgrade(StartUpgrade);
            _ui.AddCallbackForSpeedupUpgrade(SpeedupUpgrade);
            RegisterEvents();
        }

		public override void RegisterEvents()
		{
			base.RegisterEvents();
			DistrictEvents.OnUpgradeStarted += HandleUpgradeDistrictResponse;
			DistrictEvents.OnUpgradeCollected += HandleSpeedupQueueItemResponse;
			MapEvents.OnGridLoaded += HandleOnGridLoaded;
		}
		
        public override void OnDestroy()
        {
            DistrictEvents.OnUpgradeStarted -= HandleUpgradeDistrictResponse;
			DistrictEvents.OnUpgradeCollected -= HandleSpeedupQueueItemResponse;
            // Passing null clears the callbacks, so the UI no longer calls into this mediator
            // after it is destroyed.
            _ui.AddCallbackForStartUpgrade( null );
            _ui.AddCallbackForSpeedupUpgrade( null );
			MapEvents.OnGridLoaded -= HandleOnGridLoaded;
			base.OnDestroy();
        }

		void HandleOnGridLoaded()
		{
			ManualRefresh();
		}

        /// <summary>
        /// Runs for a collection in any district, so the watchtower check is made here rather than
        /// by the caller.
        /// </summary>
        void HandleSpeedupQueueItemResponse(string districtId, string upgradeId)
        {
            //Checks to see if the original speedup started is on this watchtower.
            bool speedUpOverWatchTower = false;

            // A watchtower item still in the builder queue means the upgrade is not finished yet.
            List<QueueItem> queue = SettlementService.GetQueueData().BuilderQueue;
            foreach (QueueItem item in queue)
            {
                if (SettlementService.GetWatchTowerDistrictId().Equals(item.DistrictId))
                {
                    //If that builder id for this specific one, it's still active in the queue, therefore it's not done.
                    speedUpOverWatchTower = true;
                    break;
                }
            }

            //If we started a speedup and we finish it, we know it's complete.
            if (_speedUpStarted && (!speedUpOverWatchTower))
            {
                _ui.UpgradeCompleted();
                _speedUpStarted = false;
            }

			_ui.ResetUI();

			ManualRefresh(); 

			// This second check can report completion again in the same event when the collected
			// district is the watchtower itself.
			if (districtId.Equals(SettlementService.GetWatchTowerDistrictId()))
            {
                _ui.UpgradeCompleted();
            }
        }

        void HandleUpgradeDistrictResponse(string districtId, int upgradeId)
        {
            if (districtId.Equals(SettlementService.GetWatchTowerDistrictId()))
            {
                _ui.UpgradeStarted();
            }
        }

        IUpgradeQuery GetNextUpgradeQuery()
        {
            // A next level of -1 means there is no further upgrade, and then null is returned.
            if (SettlementService.GetNextWatchTowerLevel() != -1)
            {
                return DistrictService.GetUpgrade(SettlementService.GetWatchTowerDistrictId(), SettlementService.GetNextWatchTowerUpgradeId());
            }
            return null;
        }

        void StartUpgrade()
        {
            // Needs a next level that differs from the current one. Otherwise the exception below
            // goes up to the UI code that invoked the callback.
            if (SettlementService.GetNextWatchTowerLevel() != -1 &&
                SettlementService.GetWatchTowerLevel() != SettlementService.GetNextWatchTowerLevel())
            {
                DistrictService.UpgradeDistrict(SettlementService.GetWatchTowerDistrictId(), SettlementService.GetNextWatchTowerUpgradeId());
            }
            else
            {
                throw new UpgradeInvalidException("WatchTowerMediator: No more upgrades available for watchtower.");
            }
        }

        public bool IsBuildingAllowed()
        {
            // True while builders outnumber queued items, for example 2 builders with 1 item
            // queued gives true.
            return (SettlementService.GetQueueData().NumBuilders > SettlementService.GetQueueData().BuilderQueue.Count);
        }

        void SpeedupUpgrade()
        {

            List<QueueItem> queue = SettlementService.GetQueueData().BuilderQueue;
            foreach (QueueItem item in queue)
            {
                if (SettlementService.GetWatchTowerDistrictId().Equals(item.DistrictId))
                {
                    // Only the first watchtower item is handled. Too little premium currency shows
                    // a confirm-only alert, and no request is sent.
                    if (SettlementService.GetCurrentResources().PremiumCurrency >= item.GoldCompletionCost)
                    {
                        // The queue item id is turned into its build task id before the speedup
                        // request is sent.
                        SettlementService.SpeedupQueueItem(QueueData.QueueType.BUILDER, GetBuildTaskId(item.ItemId));
                        _speedUpStarted = true;
                    }
	                else
	                {
		                Utilities.ShowAlert( Alert.AlertType.confirmOnly, 
			                L10NUtils.Localize("get_gold_title"), 
			                L10NUtils.Localize("get_gold_body"), 0L );
	                }
                    break;
                }
            }
        }

        public int GetBuildTaskId(int itemId)
        {
            return (SettlementService.GetQueueData().GetBuildTaskById(itemId));
        }

        public override void PeriodicUpdate()
        {
            RefreshWatchTowerUI();
        }

        public void ManualRefresh()
        {
            _cachedPoint = null; //Just clear this to make sure the cache doesn't prevent position updates
            RefreshWatchTowerUI();
        }

        private void RefreshWatchTowerUI()
        {
            // Until the realm is loaded and our kingdom has a location, the UI is left untouched.
            if (!RealmService.RealmIsLoaded)
            {
                return;
            }
            // Sets the static upper-left corner of the grid on WorldMapMediator as a side effect
            // of each refresh.
            WorldMapMediator.GridUpperLeft = RealmService.GetRealmData().BoundsUpperLeft;

            MapPoint position = WorldMapService.GetOurKingdomLocation();

            if (position == (MapPoint)null)
            {
                return;
            }

            WatchTowerDesc desc = SettlementService.GetWatchTowerDesc(SettlementService.GetWatchTowerLevel());

            // Redraw when nothing is cached yet, when the kingdom moved, or when the radius
            // changed after a level change.
            if (_cachedPoint == null || (!_cachedPoint.Equals(position) || _cachedRadius != desc.Radius))
            {
                _cachedPoint = position;
                _cachedRadius = desc.Radius;
                _ui.UpdatePositionRadius(position, desc.Radius);
            }

            WatchTowerDesc nextDesc = null;
            IUpgradeQuery upgradeQuery = null;
            if (SettlementService.GetNextWatchTowerLevel() != -1)
            {
                nextDesc = SettlementService.GetWatchTowerDesc(SettlementService.GetNextWatchTowerLevel());
                upgradeQuery = GetNextUpgradeQuery();
            }

            // At the highest level the next values equal the current ones, so the UI shows the
            // same level and radius twice.
            if (nextDesc == null)
            {
                nextDesc = desc;
            }

            string districtId = SettlementService.GetWatchTowerDistrictId();
            bool isUpgrading = DistrictService.IsUpgrading(districtId);
            long timeRemaining = 0;
            int goldCompletionCost = 0;
            // -1 is kept when no upgrade is running; time and gold cost stay 0 in that case.
            float percentComplete = -1;
            if (isUpgrading)
            {
                // Time and progress come from the first active task. The gold cost comes from the
                // first watchtower item in the queue and stays 0 if there is none.
                List<PendingTask> tasks = DistrictService.GetActiveUpgrades(districtId);
                List<QueueItem> queue = SettlementService.GetQueueData().BuilderQueue;
                foreach (QueueItem item in queue)
                {
                    if (SettlementService.GetWatchTowerDistrictId().Equals(item.DistrictId))
                    {
                        goldCompletionCost = item.GoldCompletionCost;
                        break;
                    }
                }
                timeRemaining = tasks[0].RemainingTime;
                percentComplete = tasks[0].PercentComplete;
            }
            else if (upgradeQuery != null)
            {
                // When idle, the time shown is the next upgrade's build time; at the highest level
                // it stays 0.
                timeRemaining = upgradeQuery.BuildTime;
            }

            Resources resources = SettlementService.GetCurrentResources();

            _ui.UpdateUpgradeInfo(desc.Level, desc.Radius, nextDesc.Level, nextDesc.Radius, timeRemaining, percentComplete,
                                      upgradeQuery, resources, goldCompletionCost);
        }
    }

    /// <summary>
    /// Thrown by StartUpgrade when the watchtower has no next level to upgrade to.
    /// </summary>
    public class UpgradeInvalidException : Exception
    {
        public UpgradeInvalidException(string message)
            : base(message)
        {

        }
    }
}
