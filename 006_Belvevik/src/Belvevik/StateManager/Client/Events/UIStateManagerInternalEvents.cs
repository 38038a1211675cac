/*
 * Internal counterpart of UIStateManagerEvents for show and hide completion:
 * UIController.ShowCompleted and HideCompleted raise these with the controller's ResourceId once a
 * show or hide ends or times out. Subscriptions use the same Delegate.Combine and Delegate.Remove
 * accessors over static fields, and triggers catch and log handler exceptions at WARN. Being
 * internal, only code in this assembly can subscribe.
 */
using System;

namespace Belvevik.StateManager.Client.Events {
    internal class UIStateManagerInternalEvents {
        public static event OnUIShownComplete OnUIShownCompleteDelegate {
            add { _onUIShownComplete = (OnUIShownComplete) Delegate.Combine(_onUIShownComplete, value); }

            remove { _onUIShownComplete = (OnUIShownComplete) Delegate.Remove(_onUIShownComplete, value); }
        }

        public static event OnUIHiddenComplete OnUIHiddenCompleteDelegate {
            add { _onUIHiddenComplete = (OnUIHiddenComplete) Delegate.Combine(_onUIHiddenComplete, value); }

            remove { _onUIHiddenComplete = (OnUIHiddenComplete) Delegate.Remove(_onUIHiddenComplete, value); }
        }

        /// <summary>
        /// Logged under the UIStateManagerEvents prefix, so a warning from here reads in the log as
        /// coming from the public class.
        /// </summary>
        public static void TriggerOnUIShownComplete(string resourceId) {
            if (_onUIShownComplete != null) {
                try {
                    _onUIShownComplete(resourceId);
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnUIShownComplete(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// For non-HUD UIs, UIController raises this only after it has popped itself from the
        /// manager.
        /// </summary>
        public static void TriggerOnUIHiddenComplete(string resourceId) {
            if (_onUIHiddenComplete != null) {
                try {
                    _onUIHiddenComplete(resourceId);
                }
                catch (Exception ex) {
                    UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
                        "UIStateManagerEvents::TriggerOnUIHiddenComplete(): App exception occurred during event (" +
                        ex.ToString() + ")");
                }
            }
        }

        /// <summary>
        /// Clears only these two lists; UIStateManagerEvents.ResetEvents does not touch them.
        /// </summary>
        public static void ResetEvents() {
            _onUIShownComplete = null;
            _onUIHiddenComplete = null;
        }

        // delegates for internal use
        public delegate void OnUIShownComplete(string resourceId);

        public delegate void OnUIHiddenComplete(string resourceId);

        private static OnUIShownComplete _onUIShownComplete;
        private static OnUIHiddenComplete _onUIHiddenComplete;
    }
}
