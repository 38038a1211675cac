using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// State of one district's wall: whether it stands, its level and the troops manning it.
    /// </summary>
    [Serializable]
    public class WallState
    {
        public bool Online { get; internal set; }

        public int Level { get; internal set; }

        public int TroopCount { get; internal set; }
    }
}
