/*
 * Describes one PvE target and when its loot becomes available. Two targets count as equal when
 * their positions match, whatever their ids or levels.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model.Pve
{
    public class Target
    {
        public string Id { get; internal set; }

        public MapPoint Position { get; internal set; }

        public int Level { get; internal set; }

        public ResourceTypes ResourceType { get; internal set; }

        internal int ResourceAmount { set; private get; }

        public int ChanceLootLevel { get; internal set; }

        public int LootTier { get; internal set; }

        public DateTime LootTimeServer { get; internal set; }

        public bool LootReady => MillisecondsToDrop == 0;

        public DateTime LootTimeLocal => DateTimeUtils.ServerToLocalTime(LootTimeServer);

        /// <summary>
        /// The server loot time is converted to local time and compared with the context clock,
        /// then clamped at zero. For example, loot due in 1.5 seconds gives 1500, and a time
        /// already past gives 0, which makes LootReady true.
        /// </summary>
        public long MillisecondsToDrop
        {
            get
            {
                long now = KotrContext.Instance.DateTimeFactory.UtcNow.Ticks;
                return (long)Math.Max(0, TimeSpan.FromTicks(LootTimeLocal.Ticks - now).TotalMilliseconds);
            }
        }

        public override bool Equals(object rhs)
        {
            if(rhs == null)
            {
                return false;
            }

            if(rhs is Target)
            {
                return Equals((Target)rhs);
            }
            return false;
        }

        /// <summary>
        /// Returns false for null or for a different position.
        /// </summary>
        public bool Equals(Target target)
        {
            if(target == null)
            {
                return false;
            }

            return Position.Equals(target.Position);
        }
    }
}
