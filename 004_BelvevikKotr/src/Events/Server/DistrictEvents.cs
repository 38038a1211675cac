/*
 * Publishes district activity to static subscribers: upgrades starting and being collected,
 * harvests, and repairs. Each public event wraps a private delegate field that starts as an empty
 * lambda. The internal Trigger methods invoke those fields directly, so raising stays internal and
 * never meets a null delegate. Re-subscribing a handler does not duplicate it.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Events.Server
{
    /// <summary>
    /// Events related to districts.
    /// </summary>
    public class DistrictEvents
    {
        /// <summary>
        /// The upgrade id is an int when an upgrade starts but a string when it is collected, so a
        /// handler written for one delegate type cannot be reused for the other.
        /// </summary>
        public delegate void UpgradeStartedEvent(string districtId, int upgradeId);

        public delegate void UpgradeCollectedEvent(string districtId, string upgradeId);

        /// <summary>
        /// The harvest result arrives as a single HarvestData argument, shared by reference among
        /// all handlers.
        /// </summary>
        public delegate void DistrictsHarvestedEvent(HarvestData harvestingResult);

        public delegate void DistrictRepairedEvent(string districtId);

        public static event UpgradeStartedEvent OnUpgradeStarted
        {
            add
            {
                OnUpgradeStartedDelegate -= value;
                OnUpgradeStartedDelegate += value;
            }

            remove
            {
                OnUpgradeStartedDelegate -= value;
            }
        }

        public static event UpgradeCollectedEvent OnUpgradeCollected
        {
            add
            {
                OnUpgradeCollectedDelegate -= value;
                OnUpgradeCollectedDelegate += value;
            }

            remove
            {
                OnUpgradeCollectedDelegate -= value;
            }
        }

        public static event DistrictsHarvestedEvent OnDistrictsHarvested
        {
            add
            {
                OnDistrictsHarvestDelegate -= value;
                OnDistrictsHarvestDelegate += value;
            }

            remove
            {
                OnDistrictsHarvestDelegate -= value;
            }
        }

        public static event DistrictRepairedEvent OnDistrictRepaired
        {
            add
            {
                DistrictRepairedDelegate -= value;
                DistrictRepairedDelegate += value;
            }

            remove
            {
                DistrictRepairedDelegate -= value;
            }
        }

        /// <summary>
        /// Arguments reach handlers unchanged; a null or empty district id is not rejected here.
        /// </summary>
        internal static void TriggerUpgradeStarted(string districtId, int upgradeId)
        {
            OnUpgradeStartedDelegate(districtId, upgradeId);
        }

        internal static void TriggerUpgradeCollected(string districtId, string upgradeId)
        {
            OnUpgradeCollectedDelegate(districtId, upgradeId);
        }

        internal static void TriggerDistrictsHarvested(HarvestData harvestingResult)
        {
            OnDistrictsHarvestDelegate(harvestingResult);
        }

        internal static void TriggerDistrictRepaired(string districtId)
        {
            DistrictRepairedDelegate(districtId);
        }

        /// <summary>
        /// Two-parameter lambdas are needed because the field's type fixes the signature, even for
        /// a no-op.
        /// </summary>
        private static UpgradeStartedEvent OnUpgradeStartedDelegate = (a, b) => { };

        private static UpgradeCollectedEvent OnUpgradeCollectedDelegate = (a, b) => { };

        private static DistrictsHarvestedEvent OnDistrictsHarvestDelegate = a => { };

        private static DistrictRepairedEvent DistrictRepairedDelegate = a => { };
    }
}
