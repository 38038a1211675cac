/*
 * Raises kingdom-level notifications. Two parameterless change signals are exposed as public
 * events, and several Notification-carrying triggers cover level-ups, province moves, grief
 * shields and realm closure. The public events follow the remove-then-add subscription used across
 * these classes. Every private field is initialized to an empty lambda, so each trigger can invoke
 * it without checking for null.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Events.Server
{
    /// <summary>
    /// Events specifically related to the kingdom model. (Keep in mind some broad game events are fired for kingdom events)
    /// </summary>
    public class KingdomEvents
    {
        /// <summary>
        /// Subscribing this handler a second time first removes the existing copy, so the handler
        /// still runs once per TriggerKingdomUpdated call.
        /// </summary>
        public static event GameEvents.VoidEvent OnKingdomUpdated
        {
            add
            {
                OnKingdomUpdatedDelegate -= value;
                OnKingdomUpdatedDelegate += value;
            }

            remove
            {
                OnKingdomUpdatedDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnKingdomStateChange
        {
            add
            {
                OnKingdomStateChangeDelegate -= value;
                OnKingdomStateChangeDelegate += value;
            }

            remove
            {
                OnKingdomStateChangeDelegate -= value;
            }
        }

        /// <summary>
        /// Handlers run in the order they were added. An exception from one stops the remaining
        /// handlers and propagates to the caller.
        /// </summary>
        internal static void TriggerKingdomUpdated()
        {
            OnKingdomUpdatedDelegate();
        }

        internal static void TriggerKingdomStateChange()
        {
            OnKingdomStateChangeDelegate();
        }

        /// <summary>
        /// Passes the notification unchanged to the handlers held in LevelUpDelegate; invoking a
        /// field that holds only its initial lambda does nothing.
        /// </summary>
        internal static void TriggerLevelUp(Kotr.Model.Notification note)
        {
            LevelUpDelegate(note);
        }

        internal static void TriggerLevelUpSpecial(Kotr.Model.Notification note)
        {
            LevelUpSpecialDelegate(note);
        }

        internal static void TriggerProvinceUp(Kotr.Model.Notification note)
        {
            ProvinceUpDelegate(note);
        }

        internal static void TriggerGriefShieldActivated(Kotr.Model.Notification note)
        {
            GriefShieldActivatedDelegate(note);
        }

        internal static void TriggerRealmClosed(Kotr.Model.Notification note)
        {
            RealmClosedDelegate(note);
        }

        private static GameEvents.VoidEvent OnKingdomUpdatedDelegate = () => { };

        private static GameEvents.VoidEvent OnKingdomStateChangeDelegate = () => { };

        private static NotificationEvents.NotificationEvent LevelUpDelegate = a => { };

        private static NotificationEvents.NotificationEvent LevelUpSpecialDelegate = a => { };

        private static NotificationEvents.NotificationEvent ProvinceUpDelegate = a => { };

        private static NotificationEvents.NotificationEvent GriefShieldActivatedDelegate = a => { };

        private static NotificationEvents.NotificationEvent RealmClosedDelegate = a => { };
    }
}
