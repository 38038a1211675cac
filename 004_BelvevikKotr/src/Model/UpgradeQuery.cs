using System.Collections.Generic;
using Belvevik.Kotr.Api;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// An upgrade as the UI asks about it: its upgrade id (for example "wall_lvl2") with the cost,
    /// modifiers and build time of its spec. Upgrades cost no food.
    /// </summary>
    public class UpgradeQuery : IUpgradeQuery
    {
        private UpgradeSpec _spec;

        public UpgradeQuery(string id, UpgradeSpec spec)
        {
            Id = id;
            _spec = spec;
        }

        public string Id { get; private set; }

        public Dictionary<string, float> Mods { get { return _spec.Mods; } }

        /// <summary>
        /// Build time in milliseconds.
        /// </summary>
        public long BuildTime { get { return _spec.Duration * 1000L; } }

        public int SilverCost { get { return _spec.SilverCost; } }

        public int TimberCost { get { return _spec.TimberCost; } }

        public int OreCost { get { return _spec.OreCost; } }

        public int StoneCost { get { return _spec.StoneCost; } }

        public int FoodCost { get { return 0; } }
    }
}
