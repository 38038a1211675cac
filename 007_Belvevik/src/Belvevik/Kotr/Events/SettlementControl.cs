/*
 * A static event hub for the settlement view. It holds five events: two freeze flags, a zoom
 * change, a target-reached signal and a background click. Each event is backed by a private
 * delegate field that its Trigger method invokes. PanZoom listens to the two freeze events and
 * raises the other three.
 */
using UnityEngine;

namespace Belvevik.Kotr.Events {
    class SettlementControl {

        /// <summary>
        /// The bool carries the new frozen state, true to freeze and false to release.
        /// </summary>
        public delegate void SimpleBoolEvent(bool value);
        static SimpleBoolEvent OnFreezeUserSettlementInteractionDelegate = null;
        public static event SimpleBoolEvent OnFreezeUserSettlementInteraction {
            add {
                // Removing the handler before adding it keeps at most one copy in the invocation
                // list. Subscribing the same handler twice, for example from repeated OnEnable
                // calls, therefore does not make it fire twice. The other four events use the same
                // pattern.
                OnFreezeUserSettlementInteractionDelegate -= value;
                OnFreezeUserSettlementInteractionDelegate += value;
            }
            remove {
                OnFreezeUserSettlementInteractionDelegate -= value;
            }
        }

        static SimpleBoolEvent OnFreezeCodeSettlementInteractionDelegate = null;
        public static event SimpleBoolEvent OnFreezeCodeSettlementInteraction {
            add {
                OnFreezeCodeSettlementInteractionDelegate -= value;
                OnFreezeCodeSettlementInteractionDelegate += value;
            }
            remove {
                OnFreezeCodeSettlementInteractionDelegate -= value;
            }
        }

        /// <summary>
        /// PanZoom passes the camera's orthographic size here, not a normalized 0..1 zoom.
        /// </summary>
        public delegate void SimpleFloatEvent(float zoom);
        static SimpleFloatEvent OnZoomChangeDelegate = null;
        public static event SimpleFloatEvent OnZoomChange {
            add {
                OnZoomChangeDelegate -= value;
                OnZoomChangeDelegate += value;
            }
            remove {
                OnZoomChangeDelegate -= value;
            }
        }

        public delegate void SimpleEvent();
        static SimpleEvent OnTargetReachedDelegate = null;
        public static event SimpleEvent OnTargetReached {
            add {
                OnTargetReachedDelegate -= value;
                OnTargetReachedDelegate += value;
            }
            remove {
                OnTargetReachedDelegate -= value;
            }
        }

        static SimpleEvent OnSettlementBGClickDelegate = null;
        public static event SimpleEvent OnSettlementBGClicked {
            add {
                OnSettlementBGClickDelegate -= value;
                OnSettlementBGClickDelegate += value;
            }
            remove {
                OnSettlementBGClickDelegate -= value;
            }
        }

        /// <summary>
        /// The null check makes a trigger with no subscribers a no-op instead of a
        /// NullReferenceException. Each Trigger method below does the same.
        /// </summary>
        public static void TriggerFreezeUserSettlementInteraction(bool freeze) {
            if (OnFreezeUserSettlementInteractionDelegate != null) { OnFreezeUserSettlementInteractionDelegate(freeze); }
        }

        public static void TriggerFreezeCodeSettlementnteraction(bool freeze) {
            if (OnFreezeCodeSettlementInteractionDelegate != null) { OnFreezeCodeSettlementInteractionDelegate(freeze); }
        }

        public static void TriggerOnZoomChange(float zoom) {
            if (OnZoomChangeDelegate != null) { OnZoomChangeDelegate(zoom); }
        }

        public static void TriggerOnTargetReached() {
            if (OnTargetReachedDelegate != null) { OnTargetReachedDelegate(); }
        }

        public static void TriggerSettlementBGClicked() {
            if (OnSettlementBGClickDelegate != null) { OnSettlementBGClickDelegate(); }
        }

        /// <summary>
        /// This drops the subscribers of all five events at once, including handlers owned by other
        /// objects. PanZoom.OnDestroy calls this.
        /// </summary>
        public static void ClearAll() {
            OnFreezeCodeSettlementInteractionDelegate = null;
            OnFreezeUserSettlementInteractionDelegate = null;
            OnZoomChangeDelegate = null;
            OnTargetReachedDelegate = null;
            OnSettlementBGClickDelegate = null;
        }
    }

}
