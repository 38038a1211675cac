namespace Belvevik.Kotr.View.Settlement.UI.API
{
    /// <summary>
    ///  This struct is like a view model (MVC) that holds on to the values that need to be passed into an interface
    ///  for representing a slot.
    /// </summary>
    public struct TroopSlotDetails {
        public bool locked;
        /// <summary>
        /// Capacity and filled amount are both army points, so filled over capacity gives the
        /// slot's fill ratio.
        /// </summary>
        public long armyPointsCapacity;
        public long quanityTroop;
        public int troopId;
        public long armyPointsFilled;
        /// <summary>
        /// Value the slot unlocks at, carried alongside locked for display.
        /// </summary>
        public int unlockAt;
        
        public TroopSlotDetails(bool slotLocked, long slotArmyPointsCapacity, long slotQuanityTroop, int slotTroopId, long slotArmyPointsFilled, int slotUnlockAt)
        {
            locked = slotLocked;
            armyPointsCapacity = slotArmyPointsCapacity;
            quanityTroop = slotQuanityTroop;
            troopId = slotTroopId;
            armyPointsFilled = slotArmyPointsFilled;
            unlockAt = slotUnlockAt;
        }
    }
}
