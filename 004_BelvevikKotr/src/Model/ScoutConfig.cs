/*
 * Serializable scouting settings filled in within the assembly. Only detection chance and base
 * cost are readable from outside, and the other four only inside the class.
 */
using System;

namespace Belvevik.Kotr.Model
{
    [Serializable]
    public class ScoutConfig
    {
        public ScoutConfig()
        {
        }

        public float DetectionChance { get; internal set; }

        public int BaseScoutCost { get; internal set; }

        internal float ScoutTilesPerSecond { private get; set; }

        internal float ScoutSpeedupCostPerSecond { private get; set; }

        internal float ReportHistory { private get; set; }
                                
        internal float ScoutChance { private get; set; }
    }
}
