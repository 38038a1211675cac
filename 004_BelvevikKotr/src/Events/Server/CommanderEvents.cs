/*
 * Holds static publish–subscribe channels for commander and army changes: other code attaches
 * handlers through the public events, and the internal Trigger methods raise them by calling the
 * matching private delegate field directly. Every field starts as an empty lambda, so a trigger
 * with no subscribers runs that no-op instead of failing on null. The add accessors remove a
 * handler before adding it, so a handler subscribed repeatedly is held once. Because the fields
 * are static, a subscribed handler and its target stay referenced until the handler is removed.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Events.Server
{
    /// <summary>
    /// Events related to commanders and their armies.
    /// </summary>
    public class CommanderEvents
    {
        #region Server Events

        /// <summary>
        /// Handlers of the three int-based delegate types receive the commander id exactly as the
        /// trigger was given it; no lookup or range check happens here.
        /// </summary>
        public delegate void CommanderActivatedEvent(int commanderId);

        public delegate void CommanderDeactivatedEvent(int commanderId);

        public delegate void CommanderUnlockedEvent(int commanderId);

        /// <summary>
        /// Removing before adding makes subscription idempotent. If handler H is subscribed twice,
        /// a single H is left in the invocation list, so it runs once per trigger. A repeated
        /// subscribe also moves H to the end of the list.
        /// </summary>
        public static event CommanderActivatedEvent OnCommanderActivated
        {
            add
            {
                OnCommanderActivatedDelegate -= value;
                OnCommanderActivatedDelegate += value;
            }

            // Removing a handler that was never added leaves the list unchanged. The initial no-op
            // lambda is a private instance that no caller can pass, so the field never becomes
            // null here.
            remove
            {
                OnCommanderActivatedDelegate -= value;
            }
        }

        public static event CommanderDeactivatedEvent OnCommanderDeactivated
        {
            add
            {
                OnCommanderDeactivatedDelegate -= value;
                OnCommanderDeactivatedDelegate += value;
            }

            remove
            {
                OnCommanderDeactivatedDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnCommanderRecalled
        {
            add
            {
                OnCommanderRecalledDelegate -= value;
                OnCommanderRecalledDelegate += value;
            }

            remove
            {
                OnCommanderRecalledDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnArmyHealed
        {
            add
            {
                ArmyHealedDelegate -= value;
                ArmyHealedDelegate += value;
            }

            remove
            {
                ArmyHealedDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnArmySpeedupHealed
        {
            add
            {
                ArmySpeedupHealedDelegate -= value;
                ArmySpeedupHealedDelegate += value;
            }

            remove
            {
                ArmySpeedupHealedDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnArmyUpdated
        {
            add
            {
                ArmyUpdatedDelegate -= value;
                ArmyUpdatedDelegate += value;
            }

            remove
            {
                ArmyUpdatedDelegate -= value;
            }
        }

        public static event NotificationEvents.NotificationEvent OnCommanderReturned
        {
            add
            {
                CommanderReturnedDelegate -= value;
                CommanderReturnedDelegate += value;
            }

            remove
            {
                CommanderReturnedDelegate -= value;
            }
        }

        public static event NotificationEvents.NotificationEvent OnCommanderLevelledUp
        {
            add
            {
                CommanderLevelledUpDelegate -= value;
                CommanderLevelledUpDelegate += value;
            }

            remove
            {
                CommanderLevelledUpDelegate -= value;
            }
        }

        /// <summary>
        /// Handlers run synchronously on the caller's thread in subscription order. If one throws,
        /// the later ones are skipped and the exception reaches the caller of the trigger.
        /// </summary>
        internal static void TriggerCommanderActivated(int commanderId)
        {
            OnCommanderActivatedDelegate(commanderId);
        }

        internal static void TriggerCommanderDeactivated(int commanderId)
        {
            OnCommanderDeactivatedDelegate(commanderId);
        }

        internal static void TriggerCommanderUnlocked(int commanderId)
        {
            OnCommandserUnlockedDelegate(commanderId);
        }

        /// <summary>
        /// Parameterless events carry no data, so a handler learns only that this trigger ran.
        /// </summary>
        internal static void TriggerCommanderRecalled()
        {
            OnCommanderRecalledDelegate();
        }

        internal static void TriggerArmyHealed()
        {
            ArmyHealedDelegate();
        }

        internal static void TriggerArmySpeedupHealed()
        {
            ArmySpeedupHealedDelegate();
        }

        internal static void TriggerArmyUpdated()
        {
            ArmyUpdatedDelegate();
        }

        /// <summary>
        /// Every handler receives the same notification object by reference.
        /// </summary>
        internal static void TriggerCommanderReturned(Kotr.Model.Notification note)
        {
            CommanderReturnedDelegate(note);
        }

        internal static void TriggerCommanderGiven(Kotr.Model.Notification note)
        {
            CommanderGivenDelegate(note);
        }

        internal static void TriggerCommanderLevelledUp(Kotr.Model.Notification note)
        {
            CommanderLevelledUpDelegate(note);
        }

        /// <summary>
        /// Initializing to an empty lambda lets each trigger call the field unconditionally.
        /// </summary>
        private static CommanderActivatedEvent OnCommanderActivatedDelegate = (a) => { };

        private static CommanderDeactivatedEvent OnCommanderDeactivatedDelegate = (a) => { };

        private static CommanderUnlockedEvent OnCommandserUnlockedDelegate = (a) => { };

        private static GameEvents.VoidEvent OnCommanderRecalledDelegate = () => { };

        private static GameEvents.VoidEvent ArmyHealedDelegate = () => { };

        private static GameEvents.VoidEvent ArmySpeedupHealedDelegate = () => { };

        private static GameEvents.VoidEvent ArmyUpdatedDelegate = () => { };

        private static NotificationEvents.NotificationEvent CommanderReturnedDelegate = a => { };

        private static NotificationEvents.NotificationEvent CommanderGivenDelegate = a => { };

        private static NotificationEvents.NotificationEvent CommanderLevelledUpDelegate = a => { };

        #endregion
    }
}
