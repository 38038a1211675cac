/*
 * Declares the delegate types shared by the other event classes, including the parameterless
 * VoidEvent they reuse. It also raises game-wide signals: state changes, sync completion,
 * maintenance mode and outdated-client detection. As in the sibling classes, each public event
 * forwards add and remove to a static private field, and add first removes the handler so it is
 * held once. Each field starts as an empty lambda so the internal triggers can call it without a
 * null check. Subscribers stay registered for the life of the process unless they remove
 * themselves.
 */
using Belvevik.Kotr.Model;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Events.Server
{
    /// <summary>
    /// Events related in general to the Game.
    /// </summary>
    public class GameEvents
    {
        /// <summary>
        /// Handlers receive only the new GameState.GameStates value; the state being left is not
        /// passed.
        /// </summary>
        public delegate void GameStateChangeEvent(GameState.GameStates newState);

        public delegate void SyncCompleteEvent();

        public delegate void CraftingDataLoadedEvent();

        public delegate void BuffDataLoadedEvent();

        public delegate void SigilUpdatedEvent();

        /// <summary>
        /// VoidEvent is the shared no-argument signature: KingdomEvents, MapEvents, MarketEvents
        /// and CommanderEvents all declare events of this type.
        /// </summary>
        public delegate void VoidEvent();

        public static event GameStateChangeEvent OnGameStateChange
        {
            add
            {
                // After "-= value" the handler is absent, so the following "+= value" appends
                // exactly one copy. With handlers A then B, subscribing A again yields B then A.
                OnGameStateChangedDelegate -= value;
                OnGameStateChangedDelegate += value;
            }

            remove
            {
                OnGameStateChangedDelegate -= value;
            }
        }

        public static event SyncCompleteEvent OnSyncComplete
        {
            add
            {
                OnSyncCompleteDelegate -= value;
                OnSyncCompleteDelegate += value;
            }

            remove
            {
                OnSyncCompleteDelegate -= value;
            }
        }

        public static event VoidEvent OnModelUpdated
        {
            add
            {
                ModelUpdatedDelegate -= value;
                ModelUpdatedDelegate += value;
            }

            remove
            {
                ModelUpdatedDelegate -= value;
            }
        }

        public static event VoidEvent OnMaintenanceModeEntered
        {
            add
            {
                MaintenanceModeDelegate -= value;
                MaintenanceModeDelegate += value;
            }

            remove
            {
                MaintenanceModeDelegate -= value;
            }
        }

        public static event VoidEvent OnMaintenanceModeExited
        {
            add
            {
                MaintenanceModeExitedDelegate -= value;
                MaintenanceModeExitedDelegate += value;
            }

            remove
            {
                MaintenanceModeExitedDelegate -= value;
            }
        }

        public static event VoidEvent OnOutdatedClient
        {
            add
            {
                OutdatedClientDelegate -= value;
                OutdatedClientDelegate += value;
            }

            remove
            {
                OutdatedClientDelegate -= value;
            }
        }

        /// <summary>
        /// Runs every game-state handler synchronously before returning, so the caller continues
        /// only after all of them finish or one throws.
        /// </summary>
        internal static void TriggerGameStateChange(GameState.GameStates newState)
        {
            OnGameStateChangedDelegate(newState);
        }

        internal static void TriggerSyncComplete()
        {
            OnSyncCompleteDelegate();
        }

        internal static void TriggerStaticSyncComplete()
        {
            OnStaticSyncCompleteDelegate();
        }

        internal static void TriggerCraftingDataLoaded()
        {
            OnCraftingDataLoadedDelegate();
        }

        /// <summary>
        /// Entering and leaving maintenance use separate delegate fields, so a handler interested
        /// in both must subscribe to both events.
        /// </summary>
        internal static void TriggerMaintenanceModeEntered()
        {
            MaintenanceModeDelegate();
        }

        internal static void TriggerMaintenanceModeExited()
        {
            MaintenanceModeExitedDelegate();
        }

        internal static void TriggerOutdatedClient()
        {
            OutdatedClientDelegate();
        }

        /// <summary>
        /// The lambda ignores its state parameter; it only keeps the invocation list non-empty.
        /// </summary>
        private static GameStateChangeEvent OnGameStateChangedDelegate = state => { };

        private static SyncCompleteEvent OnSyncCompleteDelegate = () => { };

        private static SyncCompleteEvent OnStaticSyncCompleteDelegate = () => { };

        private static CraftingDataLoadedEvent OnCraftingDataLoadedDelegate = () => { };

        private static BuffDataLoadedEvent OnBuffDataLoadedDelegate = () => { };

        private static SigilUpdatedEvent OnSigilUpdatedDelegate = () => { };

        private static VoidEvent ModelUpdatedDelegate = () => { };

        private static VoidEvent MaintenanceModeDelegate = () => { };

        private static VoidEvent MaintenanceModeExitedDelegate = () => { };

        private static VoidEvent OutdatedClientDelegate = () => { };
    }
}
