/*
 * Holds military settings from the server: an experience purchase threshold, a kill streak list
 * that starts empty, and a kill streak insurance rate.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	/// <summary>
    /// Military configuration information from the server.
    /// </summary>
	[System.Serializable]
    public class MilitaryConfig
    {
        public float ExpPurchaseThreshold{ get;internal set;}

        public List<int> KillStreaks { get; private set; }

        public int KillStreakInsuranceRate { get; internal set; }

        internal MilitaryConfig()
        {
            KillStreaks = new List<int>();
        }
    }
}
