/*
 * Holds market exchange rates from config: each rate pairs the list of accepted amounts with a
 * float exchange factor, and the config starts with an empty rate list.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    [System.Serializable]
    public class MarketConfig
    {
        public MarketConfig()
        {
            Rates = new List<MarketRate>();
        }

        public List<MarketRate> Rates { get; private set; }
    }

    [System.Serializable]
    public class MarketRate
    {
        public MarketRate (List<int> validAmounts, float exchange)
        {
			Exchange = exchange;
			ValidAmounts = validAmounts;
        }

		public List<int> ValidAmounts { get; private set; }
		public float Exchange { get; private set; }
    }
}
