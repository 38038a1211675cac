/*
 * Player resource totals, caps and per-type purchase options, marked STORE_AND_NOTIFY rather than
 * notify-only. Values are set within the assembly, and Reset leaves them unchanged.
 */
using System.Collections.Generic;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
    public class Resources : GSModel
    {
        public Resources()
        {
            // Starts empty, and each resource type maps to its list of purchase options.
            ResourcePurchaseCosts = new Dictionary<ResourceTypes, List<ResourcePurchaseItem>>();
        }

        internal override ModelAction Action => ModelAction.STORE_AND_NOTIFY;

        public int PremiumCurrency { get; internal set; }

        public int Silver { get; internal set; }

        public int Food { get; internal set; }

        public int Stone { get; internal set; }

        public int Timber { get; internal set; }

        public int Ore { get; internal set; }

        public int AvailableWorkers { get; internal set; }

        internal int Population { private get; set; }

        public ResourceCaps ResourceCaps { get; internal set; }

        public Dictionary<ResourceTypes, List<ResourcePurchaseItem>> ResourcePurchaseCosts { get; protected set; }

        /// <summary>
        /// Covers the five stockpile types; any other value gives 0. PremiumCurrency and workers
        /// cannot be read through this method.
        /// </summary>
        public int GetAvailableAmount(ResourceTypes resourceType)
        {
            switch(resourceType)
            {
                case ResourceTypes.FOOD: return Food;
                case ResourceTypes.ORE: return Ore;
                case ResourceTypes.SILVER: return Silver;
                case ResourceTypes.STONE: return Stone;
                case ResourceTypes.TIMBER: return Timber;
                default: return 0;
            }
        }

        internal override void Reset()
        {
            
        }
    }
}
