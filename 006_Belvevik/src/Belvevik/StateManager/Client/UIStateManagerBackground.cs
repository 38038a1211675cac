/*
 * Drives the state manager's periodic work: from Start it checks background blockers and colliders
 * and processes the show/hide queue every 0.25 s, and checks pending notifications every 0.5 s.
 */
using Belvevik.StateManager.Manager;
using UnityEngine;

namespace Belvevik.StateManager.Client {
    public class UIStateManagerBackground : MonoBehaviour {
        public delegate void OnBackgroundClickHandler();

        public static readonly string BACKGROUND_GO_NAME = "UIStateManagerBG";

        public OnBackgroundClickHandler _bgCallback;

        /// <summary>
        /// InvokeRepeating finds methods by these names, so they must match the method names
        /// exactly or that polling stops.
        /// </summary>
        private static readonly string CHK_BG = "CheckBackground";
        private static readonly string CHK_NOTE = "CheckNotifications";
        private static readonly string PROCESS_Q = "ProcessShowHideQueue";

        public UIStack Stack { get; set; }

        private void Start() {
            InvokeRepeating(CHK_BG, 0f, 0.25f);
            InvokeRepeating(CHK_NOTE, 0f, 0.5f);
            InvokeRepeating(PROCESS_Q, 0f, 0.25f);
        }

        private void ProcessShowHideQueue() {
            var mgr = UIStateManagerContext.Instance.UIStateManager() as UIStateManager;
            mgr.ProcessShowHideList();
        }

        private void CheckNotifications() {
            UIStateManager mgr = (UIStateManager) UIStateManagerContext.Instance.UIStateManager();
            mgr.CheckToShowNotifications();
        }

        /// <summary>
        /// Stack must be set before Start's first call at time 0. Blockers are reset on the
        /// fullscreen or HUD path by the stack's mode, and colliders are enabled exactly when a
        /// bg-collider panel is on the stack.
        /// </summary>
        public void CheckBackground() {
            if (Stack.FullscreenBlocker) {
                Stack.SetFullScreenBlockers(0, 0);
            }
            else {
                Stack.SetHudScreenBlocker(0, 0, 0, 0, 0);
            }

            Stack.EnableColliders(Stack.AreAnyBgColliderPanelsOnStack());
        }
    }
}
