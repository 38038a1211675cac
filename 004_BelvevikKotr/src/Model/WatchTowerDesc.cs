using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// The watch tower at one level: its detection radius in tiles and the two district ring
    /// ratios from the static config.
    /// </summary>
    [Serializable]
    public class WatchTowerDesc
    {
        public float Radius { get; internal set; }

        public int Level { get; internal set; }

        public float Ratio0 { get; internal set; }

        public float Ratio1 { get; internal set; }
    }
}
