using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// One district upgrade: its cost, its build duration in seconds, the modifiers it grants
    /// (by mod id) and the abilities it unlocks.
    /// </summary>
    [Serializable]
    public class UpgradeSpec
    {
        internal UpgradeSpec(int id, int duration, int timberCost, int oreCost, int stoneCost, int silverCost,
                             string description, Dictionary<string, float> mods, List<string> abilities)
        {
            Id = id;
            Duration = duration;
            TimberCost = timberCost;
            OreCost = oreCost;
            StoneCost = stoneCost;
            SilverCost = silverCost;
            Description = description;
            Mods = mods;
            Abilities = abilities;
        }

        public int Id { get; private set; }

        /// <summary>
        /// Build time in seconds.
        /// </summary>
        public int Duration { get; private set; }

        public int TimberCost { get; private set; }

        public int OreCost { get; private set; }

        public int StoneCost { get; private set; }

        public int SilverCost { get; private set; }

        public string Description { get; private set; }

        public Dictionary<string, float> Mods { get; private set; }

        public List<string> Abilities { get; private set; }

        /// <summary>
        /// The value of the given modifier, or 0 when this upgrade does not grant it.
        /// </summary>
        public float GetMod(string modId)
        {
            float value;
            if (Mods.TryGetValue(modId, out value))
            {
                return value;
            }
            return 0;
        }
    }
}
