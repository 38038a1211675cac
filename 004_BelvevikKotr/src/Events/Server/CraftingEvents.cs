/*
 * Exposes two notification-carrying events for crafting. Each is backed by a private delegate that
 * starts as a no-op, so raising it with no subscribers does nothing. Handlers are attached once
 * however many times they subscribe.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Events.Server
{
    /// <summary>
    /// Events related to the CraftingService.
    /// </summary>
    public class CraftingEvents
    {
        public static event NotificationEvents.NotificationEvent BlacksmithOnLevelUp
        {
            add
            {
                BlacksmithLevelUpDelegate -= value;
                BlacksmithLevelUpDelegate += value;
            }

            remove
            {
                BlacksmithLevelUpDelegate -= value;
            }
        }

        public static event NotificationEvents.NotificationEvent OnItemResearched
        {
            add
            {
                ItemResearchedDelegate -= value;
                ItemResearchedDelegate += value;
            }

            remove
            {
                ItemResearchedDelegate -= value;
            }
        }

        /// <summary>
        /// Invokes the level-up handlers in subscription order with the given notification, passed
        /// as is. An exception from any handler propagates to this method's caller.
        /// </summary>
        internal static void TriggerBlacksmithLevelUp(Kotr.Model.Notification note)
        {
            BlacksmithLevelUpDelegate(note);
        }

        private static NotificationEvents.NotificationEvent BlacksmithLevelUpDelegate = a => { };

        private static NotificationEvents.NotificationEvent ItemResearchedDelegate = a => { };
    }
}
