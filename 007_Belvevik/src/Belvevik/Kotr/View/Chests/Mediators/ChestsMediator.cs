/*
 * Connects a ChestsList view to ChestService. On construction and on each PeriodicUpdate it asks
 * the service for live chest definitions and passes them to the view. It also relays buy requests
 * and requests the list again after a successful purchase. The stale methods read the service's
 * cached definitions without making a request.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.View.Chests.Mediators {
	public class ChestsMediator : BaseMediator {
		
		private ChestsList _ui;
	
		public ChestsMediator(ChestsList ui) {
			_ui = ui;
			
			RefreshWithLiveChests();
		}

		public override void PeriodicUpdate() {
			RefreshWithLiveChests();
		}
		
		public void RefreshWithLiveChests() {
			ChestService.LoadLiveChestDefinitions(new CallbackContainer<List<ChestDefinition>>(result => {
				// The result reaches the view only when the service reports that live chests are
				// loaded; otherwise the callback does nothing.
				if(ChestService.HasLoadedLiveChests) {
					_ui.UpdateChests(result);
				}
			}, error => {
				Logger.LogUi(LogLevel.ERROR, "ChestsMediator RefreshWithLiveChests expected chests response");
			}));
		}
		
		public List<ChestDefinition> GetStaleChestDefinitions() {
			return ChestService.GetLiveChestDefinitions();
		}

		/// <summary>
		/// Returns true after filling the view from the cache when chests are loaded, and returns
		/// false without touching the view otherwise.
		/// </summary>
		public bool UpdateWithStaleChests() {
			if(ChestService.HasLoadedLiveChests) {
				_ui.UpdateChests(ChestService.GetLiveChestDefinitions());
				return true;
			}
			return false;
		}
		
		public void BuyChest(int chestId) {
			ChestService.BuyChest(chestId, new CallbackContainer<ChestOrder>(boughtChest => {
						
				_ui.BoughtChest(boughtChest);
				// After a purchase the definitions are requested again instead of reusing the
				// cached ones.
				RefreshWithLiveChests();
				
			}, error => {
				_ui.FailedToBuyChest();
			}));
		}
	}
}
