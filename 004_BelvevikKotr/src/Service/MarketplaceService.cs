/*
 * Client-side market operations for converting resources to silver and buying resources. Prices
 * and allowed trade amounts come from the MarketConfig of the StaticModel, which a model listener
 * stores whenever that model updates, so GetSilverValue and GetTradeQuantities need such an update
 * first. The two buy methods post a JSON body to a game-server endpoint through the Dispatcher and
 * raise a MarketEvents notification on success; a failure is only logged.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Kotr.Events.Server;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Service
{
	public class MarketplaceService : GSService
	{
		/// <summary>
		/// Null until the first StaticModel update reaches HandleStaticModelUpdate.
		/// </summary>
		private MarketConfig _marketConfig;
        /// <summary>
        /// Sorted trade amounts, built by GetTradeQuantities on its first call and returned as the
        /// same array on later calls.
        /// </summary>
        private int[] _tradeQuantities;
    
		public MarketplaceService(ServerContext ctx) : base(ctx)
		{
            Models.RegisterModelListener<StaticModel>(HandleStaticModelUpdate);
        }

        private void HandleStaticModelUpdate(GSModel model)
        {
            _marketConfig = (model as StaticModel).MarketConfig;
        }

        /// <summary>
        /// Converts a given resource amount into the silver amount that it's worth, according to the supply/demand pricing model.
        /// </summary>
        /// <param name="resourceAmount"></param>
        /// <returns></returns>
        public int GetSilverValue(int resourceAmount)
        {
            // Rates are scanned in config order and the first whose ValidAmounts holds the exact
            // amount wins; e.g. amount 500 at Exchange 0.25 gives 125, and the int cast truncates
            // any fraction toward zero.
            foreach (MarketRate r in _marketConfig.Rates)
            {
                if (r.ValidAmounts.Contains(resourceAmount))
                {                    
                    return (int)(resourceAmount * r.Exchange);
                }
            }
            // An amount that no rate lists is worth 0 rather than raising an error.
            return 0;
        }

        public int[] GetTradeQuantities()
        {
            if (_tradeQuantities == null)
            {
                // Amounts from all rates are concatenated and sorted ascending; an amount listed
                // by two rates appears twice.
                List<int> quantities = new List<int>();
                foreach (MarketRate r in _marketConfig.Rates)
                {
                    quantities.AddRange(r.ValidAmounts);
                }
                quantities.Sort();
                _tradeQuantities = quantities.ToArray();
            }
            return _tradeQuantities;
        }
				
		public void BuySilver(ResourceTypes resourceType, int amount)
		{
            Resources resources = Models.FetchModel<Resources>();
            // Checks the locally held amount before anything is sent; a shortfall throws
            // InsufficientResourcesException and no request goes out.
            if(resources.GetAvailableAmount(resourceType) < amount)
            {
                throw new InsufficientResourcesException(
                    string.Format("There isn't enough {0} to convert {1} items to silver", resourceType, amount));
            }

            var postReq = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.MARKET_BUY_SILVER);
            JsonNode body = new JsonNode(JsonNode.Type.OBJECT);
            string typeString = null;
            
            // TIMBER is sent as "wood"; every other type is sent as its enum name in lower case.
            if (resourceType == ResourceTypes.TIMBER)
            {
                typeString = "wood";
            }
            else
            {
                typeString = resourceType.ToString().ToLowerInvariant();
            }


            body.AddField("resource", typeString);
            body.AddField("amount", amount);
            postReq.Body = body.print();

            // The callback receives only a success flag, so listeners learn of a completed
            // purchase through MarketEvents rather than from a result value.
            Dispatcher.DispatchRequest(postReq, 
                (requestSuccessful) =>
                {
                    if(requestSuccessful)
                    {
                        MarketEvents.TriggerSilverBought();
                    }
                    else
                    {
                        LogUtils.LogWarning("Market Service: Request to buy silver amount {} failed.", amount);
                    }
                });      
		}

        public void BuyResources(ResourceTypes resource, int lvl)
        {
            var postReq = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.MARKET_BUY_RES);
            var body = new JsonNode(JsonNode.Type.OBJECT);
            // The body takes the shape {"resources": {type: lvl}}; lvl is added to the nested
            // object after that object has been attached to the body, and before print runs.
            var res = JsonNode.obj;
            body.AddField("resources", res);

            string typeString = null;
            
            // Same type-name mapping as BuySilver.
            if (resource == ResourceTypes.TIMBER)
            {
                typeString = "wood";
            }
            else
            {
                typeString = resource.ToString().ToLowerInvariant();
            }


            res.AddField(typeString, lvl);
            postReq.Body = body.print();

            Dispatcher.DispatchRequest(postReq, (requestSuccessful) =>
                {
                    if(requestSuccessful)
                    {
                        MarketEvents.TriggerResourcesBought();
                    }
                    else
                    {
                        LogUtils.LogWarning("Market Service: Request to buy resources lvl {} failed.", lvl);
                    }
                });
        }

        public List<ResourcePurchaseItem> GetResourcePricePlan(ResourceTypes type)
        {
            // Reads the cost list for the type from the locally held Resources model; no request
            // is made.
            Resources resources = Models.FetchModel<Resources>();
            return resources.ResourcePurchaseCosts[type];
        }
	}
}
