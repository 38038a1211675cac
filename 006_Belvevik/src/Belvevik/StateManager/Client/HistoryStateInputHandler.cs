/*
 * Polls the back key each frame: when the state manager has the back button enabled and Escape is
 * released, it raises the app-close event if no UI overlays are open, otherwise pops the topmost
 * screen state.
 */
using Belvevik.StateManager.Client.Events;
using UnityEngine;

namespace Belvevik.StateManager.Client {
    public class HistoryStateInputHandler : MonoBehaviour {
        private void Update() {
            if (!UIStateManagerContext.Instance.UIStateManager().BackButtonEnabled) {
                return;
            }

            if (Input.GetKeyUp(KeyCode.Escape)) {
                if (UIStateManagerContext.Instance.UIStateManager().GetUIOverlayCount() == 0) {
                    UIStateManagerEvents.TriggerOnScreenHistoryCloseApp();
                }
                else {
                    UIStateManagerContext.Instance.UIStateManager().PopTopmostScreenState();
                }
            }
        }
    }
}
