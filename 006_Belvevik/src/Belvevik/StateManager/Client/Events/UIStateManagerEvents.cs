/*
 * Static publish point for UI state manager notifications: screen history changes and app-close
 * requests, spinner show and hide, a UI shown or hidden, notifications seen, HUD active changes
 * and panel background clicks. Each event keeps its subscribers in a private static multicast
 * delegate that the custom add and remove accessors combine into or strip from, and a matching
 * Trigger method invokes it. Triggers do nothing with no subscribers and turn a handler exception
 * into a WARN log through UIStateManagerContext.Instance, so the exception does not reach the code
 * that raised the event. Because the fields are static, subscribers persist until removed or until
 * ResetEvents clears them all.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.StateManager.Client.Events {
    public class UIStateManagerEvents {
        /// <summary>
        /// Delegate.Combine returns the new handler alone when the field is still null, and
        /// Delegate.Remove leaves the field unchanged when the handler was never added, so
        /// unbalanced add and remove calls do not throw. Subscribing the same handler twice makes
        /// it run twice per trigger.
        /// </summary>
        public static event OnScreenHistoryCloseApp OnScreenHistoryCloseAppDelegate {
            add {
                _onScreenHistoryCloseApp = (OnScreenHistoryCloseApp) Delegate.Combine(_onScreenHistoryCloseApp, value);
            }

            remove {
                _onScreenHistoryCloseApp =
                    (OnScreenHistoryCloseApp) Delegate.Remove(_onScreenHistoryCloseApp, value);
            }
        }

        /// <summary>
        /// Carries the resource id, whether a state was added, the state before and after, and the
        /// count passed as stateSizeRemaining; it is raised only through
        /// TriggerOnControllerScreenStateChange.
        /// </summary>
        public static event OnScreenHistoryStateChange OnScreenHistoryStateChangeDelegate {
            add {
                _onScreenHistoryStateChange =
                    (OnScreenHistoryStateChange) Delegate.Combine(_onScreenHistoryStateChange, value);
            }

            remove {
                _onScreenHistoryStateChange =
                    (OnScreenHistoryStateChange) Delegate.Remove(_onScreenHistoryStateChange, value);
            }
        }

        /// <summary>
        /// Spinner shown and spinner hide share one delegate type but keep separate subscriber
        /// fields, so a handler added here does not hear hide events.
        /// </summary>
        public static event ShowHideSpinnerEvent OnSpinnerShownDelegate {
            add { _onSpinnerShown = (ShowHideSpinnerEvent) Delegate.Combine(_onSpinnerShown, value); }

            remove { _onSpinnerShown = (ShowHideSpinnerEvent) Delegate.Remove(_onSpinnerShown, value); }
        }

        public static event ShowHideSpinnerEvent OnSpinnerHideDelegate {
            add { _onSpinnerHide = (ShowHideSpinnerEvent) Delegate.Combine(_onSpinnerHide, value); }

            remove { _onSpinnerHide = (ShowHideSpinnerEvent) Delegate.Remove(_onSpinnerHide, value); }
        }

        public static event OnUIShown OnUIShownDelegate {
            add { _onUIShown = (OnUIShown) Delegate.Combine(_onUIShown, value); }

            remove { _onUIShown = (OnUIShown) Delegate.Remove(_onUIShown, value); }
        }

        public static event OnUIHidden OnUIHiddenDelegate {
            add { _onUIHidden = (OnUIHidden) Delegate.Combine(_onUIHidden, value); }

            remove { _onUIHidden = (OnUIHidden) Delegate.Remove(_onUIHidden, value); }
        }

        public static event OnNotificationSeen OnNotificationSeenDelegate {
            add { _onNotificationSeen = (OnNotificationSeen) Delegate.Combine(_onNotificationSeen, value); }

            remove { _onNotificationSeen = (OnNotificationSeen) Delegate.Remove(_onNotificationSeen, value); }
        }

        public static event OnHudActiveChange OnHudActiveChangeDelegate {
            add { _onHudActiveChange = (OnHudActiveChange) Delegate.Combine(_onHudActiveChange, value); }

            remove { _onHudActiveChange = (OnHudActiveChange) Delegate.Remove(_onHudActiveChange, value); }
        }

        public static event OnPanelBackgroundClick OnPanelBackgroundClickDelegate {
            add {
                _onPanelBackgroundClick = (OnPanelBackgroundClick) Delegate.Combine(_onPanelBackgroundClick, value);
            }

            remove {
                _onPanelBackgroundClick = (OnPanelBackgroundClick) Delegate.Remove(_onPanelBackgroundClick, value);
            }
        }

        /// <summary>
        /// Raised by HistoryStateInputHandler when Escape is released with no UI overlays open. The
        /// null check avoids invoking an empty delegate, which would throw NullReferenceException.
        /// </summary>
        public static void TriggerOnScreenHistoryCloseApp() {
            if (_onScreenHistoryCloseApp != null) {
                // A multicast call stops at the first handler that throws, so handlers after it
                // miss this trigger; the exception is logged at WARN instead of propagating to the
                // caller.
                try {
                    _onScreenHistoryCloseApp();
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnScreenHistoryCloseApp(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Forwards all five arguments unchanged; the method name says ControllerScreenStateChange
        /// but it invokes the subscribers added through OnScreenHistoryStateChangeDelegate.
        /// </summary>
        public static void TriggerOnControllerScreenStateChange(string resourceId, bool added, HistoryState oldState,
            HistoryState newState, int stateSizeRemaining) {
            if (_onScreenHistoryStateChange != null) {
                try {
                    _onScreenHistoryStateChange(resourceId, added, oldState, newState, stateSizeRemaining);
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnControllerScreenStateChange(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        public static void TriggerOnSpinnerShown() {
            if (_onSpinnerShown != null) {
                try {
                    _onSpinnerShown();
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnSpinnerShown(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// UIController.ShowCompleted calls this each time a show finishes, whether the UI called
        /// back or the timeout fired.
        /// </summary>
        public static void TriggerOnSpinnerHide() {
            if (_onSpinnerHide != null) {
                try {
                    _onSpinnerHide();
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnSpinnerHide(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        public static void TriggerOnUIShown(string resourceId) {
            if (_onUIShown != null) {
                try {
                    _onUIShown(resourceId);
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnUIShown(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        public static void TriggerOnUIHidden(string resourceId, string uiOnTopResourceId) {
            if (_onUIHidden != null) {
                try {
                    _onUIHidden(resourceId, uiOnTopResourceId);
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnUIHidden(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Passes the caller's list itself, so a handler that modifies it changes the caller's list
        /// too.
        /// </summary>
        public static void TriggerOnNotificationSeen(List<string> notificationIdList) {
            if (_onNotificationSeen != null) {
                try {
                    _onNotificationSeen(notificationIdList);
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnNotificationSeen(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// The flag is handed through as given; this class keeps no record of the current HUD
        /// state.
        /// </summary>
        public static void TriggerOnHudActiveChange(bool active) {
            if (_onHudActiveChange != null) {
                try {
                    _onHudActiveChange(active);
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnHudActiveChange(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Carries no arguments, so handlers cannot tell from the event which panel's background
        /// was clicked.
        /// </summary>
        public static void TriggerOnPanelBackgroundClick() {
            if (_onPanelBackgroundClick != null) {
                try {
                    _onPanelBackgroundClick();
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnPanelBackgroundClick(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Drops every subscriber of all nine public events at once; UIStateManagerInternalEvents
        /// has its own ResetEvents for its two. Anyone still interested must subscribe again
        /// afterward.
        /// </summary>
        public static void ResetEvents() {
            _onUIShown = null;
            _onUIHidden = null;
            _onNotificationSeen = null;
            _onHudActiveChange = null;
            _onPanelBackgroundClick = null;
            _onSpinnerShown = null;
            _onSpinnerHide = null;
            _onScreenHistoryStateChange = null;
            _onScreenHistoryCloseApp = null;
        }

        /// <summary>
        /// Delegate types for the events above; being nested, subscribers refer to them as
        /// UIStateManagerEvents.OnUIShown and so on.
        /// </summary>
        public delegate void OnScreenHistoryCloseApp();

        public delegate void OnScreenHistoryStateChange(string resourceId, bool added, HistoryState oldState,
            HistoryState newState, int stateSizeRemaining);

        public delegate void ShowHideSpinnerEvent();

        public delegate void OnUIShown(string resourceId);

        public delegate void OnUIHidden(string resourceId, string uiOnTopResourceId);

        public delegate void OnNotificationSeen(List<string> notificationIdList);

        public delegate void OnHudActiveChange(bool active);

        public delegate void OnPanelBackgroundClick();

        /// <summary>
        /// Backing subscriber lists, one per event; null means no subscribers, which each Trigger
        /// method checks before invoking.
        /// </summary>
        private static OnUIShown _onUIShown;
        private static OnUIHidden _onUIHidden;
        private static OnNotificationSeen _onNotificationSeen;
        private static OnHudActiveChange _onHudActiveChange;
        private static OnPanelBackgroundClick _onPanelBackgroundClick;
        private static ShowHideSpinnerEvent _onSpinnerShown;
        private static ShowHideSpinnerEvent _onSpinnerHide;
        private static OnScreenHistoryStateChange _onScreenHistoryStateChange;
        private static OnScreenHistoryCloseApp _onScreenHistoryCloseApp;
    }
}
