using System;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// Loot Slot configuration data
    /// </summary>
    [System.Serializable]
    public class LootSlotConfig
    {
        /// <summary>
        /// Loot Slot Is Locked
        /// </summary>
        /// <value>The lot slot locks.</value>
        public bool IsLocked { get; internal set; }
        /// <summary>
        /// Gold REnal
        /// </summary>
        /// <value>The rental cost.</value>
        public int RentalCost { get; internal set; }
        /// <summary>
        /// Gold to convert active lock to diamonds 
        /// </summary>
        /// <value>The rental cost.</value>
        public int ActiveRentalCost {get; internal set;}
        /// <summary>
        /// Length of the rental in days.
        /// </summary>
        /// <value>The rental duration.</value>
        public int RentalDuration { get; internal set; }

        /// <summary>
        /// Empty constructor kept for serialization. RentalDuration is in days.
        /// </summary>
        public LootSlotConfig()
        {
        }
    }
}
