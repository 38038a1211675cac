/*
 * Connects the market trade screen to the marketplace and settlement services. The constructor
 * loads trade quantities, subscribes to market and model events and draws the screen once. Most
 * refresh paths go through ManualRefresh, which redraws the fill-resources price plan for the
 * selected resource and then the silver-trade options. A silver purchase response redraws only the
 * trade options. OnDestroy removes the subscriptions made here.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events.Server;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.View.Hud.Mediators;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.View.Mediators
{
	public class MarketTradeScreenMediator : BaseMediator
	{
		private MarketTradeScreen _ui;

		public MarketTradeScreenMediator(MarketTradeScreen ui)
		{
			_ui = ui;
            _ui.SetTradeQuantities(this.MarketplaceService.GetTradeQuantities());
            this.RegisterEvents();

			// Removing the handler before adding it keeps it from being attached twice to the same
			// screen.
			_ui.OnResourceTypeChange -= this.ManualRefresh;
            _ui.OnResourceTypeChange += this.ManualRefresh;

            this.ManualRefresh();
		}

        public override void RegisterEvents()
        {
            base.RegisterEvents();

            MarketEvents.OnSilverBought += this.HandleBuySilverResponse;
            MarketEvents.OnResourcesBought += this.HandleFillResourcesResponse;
            GameEvents.OnModelUpdated += this.HandleResourcesChangedResponse;
        }

        public override void OnDestroy()
		{
            _ui.OnResourceTypeChange -= this.ManualRefresh;
            
            base.OnDestroy();

			MarketEvents.OnSilverBought -= this.HandleBuySilverResponse;
			MarketEvents.OnResourcesBought -= this.HandleFillResourcesResponse;
			GameEvents.OnModelUpdated -= this.HandleResourcesChangedResponse;
		}

		public void RefreshTradeUI()
		{
			// Each of the four options runs from 0 to the silver value of the current trade
			// quantity; with TradeQty 100, every row, SILVER included, shows 0 to
			// GetSilverValue(100).
			int tradeQty = this._ui.TradeQty;
			int silverValue = this.MarketplaceService.GetSilverValue(tradeQty);

			List<MarketResource> options = new List<MarketResource>();
			options.Add(new MarketResource(ResourceTypes.ORE, 0, silverValue));
			options.Add(new MarketResource(ResourceTypes.TIMBER, 0, silverValue));
			options.Add(new MarketResource(ResourceTypes.FOOD, 0, silverValue));
			options.Add(new MarketResource(ResourceTypes.SILVER, 0, silverValue));

            // The query uses a bundle with TradeQty in its second through fifth slots and zero in
            // the first and last, and its result is passed to the screen along with the options.
            ResourceQuery query = this.SettlementService.QueryResources(new ResourceBundle(0, tradeQty, tradeQty, tradeQty, tradeQty, 0));

            _ui.UpdateGetSilverUI(options, query);
		}

		public void BuySilver(ResourceTypes type, int amount)
		{
			this.MarketplaceService.BuySilver(type, amount);
		}

        private void HandleFillResourcesResponse() 
        {
            this._ui.FillResourcesComplete();
            this.ManualRefresh();
        }

        private void HandleResourcesChangedResponse()
        {
            this.ManualRefresh();
        }

        private void HandleBuySilverResponse()
        {
            this._ui.BuySilverComplete();
            this.RefreshTradeUI();
        }

		private string ResourceTypesToMarketResourceTypeStr(ResourceTypes type)
		{
			// Lowercases the enum name, so ORE becomes "ore".
			return type.ToString().ToLower();
		}

        public void FillResources(int itemIndex, ResourceTypes resType)
		{
            this.MarketplaceService.BuyResources(resType, itemIndex);
			this.ManualRefresh();
		}

		public void ManualRefresh()
		{
            this._ui.UpdateFillResourcesUI(this.MarketplaceService.GetResourcePricePlan(this._ui.ResourceTypeSelected));
            this.RefreshTradeUI();
		}
	}
}
