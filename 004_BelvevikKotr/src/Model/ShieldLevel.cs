using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// One level of the grief shield: how long it lasts when first given and when activated, and
    /// the share of resources it protects.
    /// </summary>
    [Serializable]
    public class ShieldLevel
    {
        public int ID { get; internal set; }

        public int InitialDuration { get; internal set; }

        public int ActiveDuration { get; internal set; }

        public float ResourcePct { get; internal set; }
    }
}
