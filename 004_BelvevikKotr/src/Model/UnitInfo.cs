using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// One unit type in the player's troop pool: how many are free and whether the type is
    /// unlocked for recruiting.
    /// </summary>
    [Serializable]
    public class UnitInfo
    {
        public UnitInfo(int id, int count, bool unlocked)
        {
            Id = id;
            Count = count;
            Unlocked = unlocked;
        }

        public int Id { get; private set; }

        public int Count { get; internal set; }

        public bool Unlocked { get; internal set; }
    }
}
