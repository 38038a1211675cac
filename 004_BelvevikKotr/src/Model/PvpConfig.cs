/*
 * Serializable holder for three PvP level settings. They are set once in the constructor, and
 * afterwards only subclasses can change them.
 */
using System;

namespace Belvevik.Kotr.Model
{
    [Serializable]
    public class PvpConfig
    {
        public PvpConfig(int levelBand, int levelBandCap, int minPvpLevel)
        {
            LevelBand = levelBand;
            LevelBandCap = levelBandCap;
            MinPvpLevel = minPvpLevel;
        }

        public int LevelBand { get; protected set; }

        public int LevelBandCap { get; protected set; }

        public int MinPvpLevel { get; protected set; }
    }
}
