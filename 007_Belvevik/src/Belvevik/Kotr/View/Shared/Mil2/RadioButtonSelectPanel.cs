/*
 * Pairs named radio buttons with inner panels and notification objects, and expands or collapses
 * one shared panel. When a button reports it is on, ModeChange shows that button's panel, records
 * its name and expands; when no button is on, the panel collapses. Expansion and collapse run one
 * TweenGroup forwards or backwards. The tween's onFinished handler moves ExpandState through
 * Minimized, Expanding, Expanded and Minimizing. Callbacks registered through RegisterStateChange
 * hear every assignment of ExpandState, and notification objects are shown only while the panel is
 * minimized.
 */
using System;
using Belvevik.StateManager;
using Belvevik.StateManager.API;
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.Mil2 {

	public class RadioButtonSelectPanel : MonoBehaviour {

        public enum State {
            Minimized = 0,
            Minimizing = 1,
            Expanding = 2,
            Expanded = 3,
        }

        public delegate void OnStateChange(State newExpandState);

        [SerializeField]
		private List<RadioButtonAndUI> _buttons;
		[SerializeField]
		private GameObject _backgroundMinimized;
		[SerializeField]
		private GameObject _expandedPanel;
        [SerializeField]
        private TweenGroup _appearTweenGroup;

        /// <summary>
        /// Name of the last button that turned on. Collapsing does not clear it.
        /// </summary>
        private string _innerPanelName;

        private OnStateChange _onStateChange;

        private State _expandState;
        public State ExpandState {
            get {
                return _expandState;
            }
            // Listeners are called on every assignment, even when the value does not change.
            protected set {
                _expandState = value;
                if (_onStateChange != null) {
                    _onStateChange(_expandState);
                }
            }
        }

        public void InitUIFromCache(params object[] args) {

        }

        /// <summary>
        /// The callback runs when the expand tween finishes. If the panel is already Expanding or
        /// Expanded, nothing happens and the callback is never invoked.
        /// </summary>
        public void ShowUI(OnAnimationCompleted callback) {
            ExpandUI(callback);
        }

        public void HideUI(OnAnimationCompleted callback) {
            CollapseUI(callback);
        }

        public void ReturnUIToCache() {

        }

        /// <summary>
        /// Setting Minimized here notifies any listener registered before Start. Removing
        /// ModeChange before adding it keeps one subscription per button. Start hides only the
        /// uiObjects assigned at this point.
        /// </summary>
        void Start() {
			ExpandState = State.Minimized;
            foreach (RadioButtonAndUI button in _buttons) {
				button.button.onStateChange -= ModeChange;
				button.button.onStateChange += ModeChange;
                if (button.notificationLabel != null) {
                    button.notificationLabel.SetActive(true);
                }
                if (button.uiObject != null) {
                    button.uiObject.SetActive(false);
                }
			}
		}

        /// <summary>
        /// Only the first button with a matching name is updated. Both references are overwritten,
        /// and null values are stored as given.
        /// </summary>
        public void SetInnerPanel(string name, GameObject innerPanelGo, GameObject notificationGo) {
            foreach (RadioButtonAndUI button in _buttons) {
                if (button.name.Equals(name)) {
                    button.uiObject = innerPanelGo;
                    button.notificationLabel = notificationGo;
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike SetInnerPanel, this updates every button with a matching name.
        /// </summary>
        public void SetButtonActive(string name, bool active) {
            foreach (RadioButtonAndUI button in _buttons) {
                if (button.name.Equals(name)) {
                    button.InUse = active;
                }
            }
        }

        /// <summary>
        /// Removing the callback before adding it keeps it registered once, however often this is
        /// called.
        /// </summary>
        public void RegisterStateChange(OnStateChange callback) {
            _onStateChange -= callback;
            _onStateChange += callback;
        }

        public string GetCurrentPanelName() {
            return _innerPanelName;
        }

        public void Appear() {
            ExpandUI(null);
        }
		
		public void Collapse() {
            CollapseUI(null);
        }

        /// <summary>
        /// Only buttons that are currently checked are touched.
        /// </summary>
        public void OnCollapseButtonPressed() {
            foreach (RadioButtonAndUI button in _buttons) {
                if (button.button.isChecked) {
                    button.button.isChecked = false;
                }
            }
		}

        /// <summary>
        /// Expansion does not happen here directly. It depends on ModeChange being invoked for the
        /// checked button.
        /// </summary>
        public void ExpandButton(string name) {
            foreach (RadioButtonAndUI button in _buttons) {
                if (button.name.Equals(name)) {
                    button.button.isChecked = true;
                }
            }
        }

        /// <summary>
        /// Clearing onFinished first drops any pending expand handler and callback, so only the
        /// collapse path fires. The callback is rebuilt as an AllTweensCompleted delegate from its
        /// Target and Method, so the two signatures must be compatible.
        /// </summary>
        private void CollapseUI(OnAnimationCompleted callback) {
            if (ExpandState != State.Minimizing && ExpandState != State.Minimized) {
                ExpandState = State.Minimizing;
                _appearTweenGroup.onFinished = null;
                _appearTweenGroup.onFinished -= MinimizeFinished;
                _appearTweenGroup.onFinished += MinimizeFinished;
                if (callback != null) {
                    _appearTweenGroup.onFinished += (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
                }
                _appearTweenGroup.Play(false);
            }
        }

		/// <summary>
		/// The state is set to Minimized before buttons are unchecked. If unchecking leads back
		/// into ModeChange, the resulting Collapse is then a no-op.
		/// </summary>
		private void MinimizeFinished(MonoBehaviour tweengroup) {
            ExpandState = State.Minimized;

            _expandedPanel.SetActive(false);
            _backgroundMinimized.SetActive(true);
            foreach (RadioButtonAndUI button in _buttons) {
                button.button.isChecked = false;
                if (button.notificationLabel != null) {
                    button.notificationLabel.SetActive(true);
                }
            }
        }

        /// <summary>
        /// The expanded panel is activated before the tween plays so that the tween runs on visible
        /// objects. Notification objects are hidden for as long as the panel is open.
        /// </summary>
        private void ExpandUI(OnAnimationCompleted callback) {
            if (ExpandState != State.Expanding && ExpandState != State.Expanded) {

                _backgroundMinimized.SetActive(false);
                _expandedPanel.SetActive(true);
                ExpandState = State.Expanding;
                _appearTweenGroup.onFinished = null;
                _appearTweenGroup.onFinished -= ExpandFinished;
                _appearTweenGroup.onFinished += ExpandFinished;
                if (callback != null) {
                    _appearTweenGroup.onFinished += (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
                }
                _appearTweenGroup.Play(true);

                foreach (RadioButtonAndUI button in _buttons) {
                    if (button.notificationLabel != null) {
                        button.notificationLabel.SetActive(false);
                    }
                }
            }
        }

        private void ExpandFinished(MonoBehaviour tweengroup) {
            ExpandState = State.Expanded;
        }

		/// <summary>
		/// Unchecks every button whatever its current state. The clicked GameObject is ignored.
		/// </summary>
		private void CollapseButtonPressed(GameObject go) {
            foreach (RadioButtonAndUI button in _buttons) {
                button.button.isChecked = false;
            }
		}

        /// <summary>
        /// Example with buttons A, B and C where B turns on: A and C get their uiObjects hidden,
        /// B's is shown, its name is recorded and the panel expands. When on is false, every
        /// uiObject is hidden and the panel collapses.
        /// </summary>
        private void ModeChange(bool on, RadioButton button) {
			bool setState = false;
            foreach (RadioButtonAndUI rButton in _buttons) {
				if (on && rButton.button.Equals(button)) {
                    if (rButton.uiObject != null) {
                        rButton.uiObject.SetActive(true);
                    }
					setState = true;
					_innerPanelName = rButton.name;
					Appear();
				} else {
                    if (rButton.uiObject != null) {
                        rButton.uiObject.SetActive(false);
                    }
				}
			}
			if (!setState) {
				Collapse();
			}
		}
	}

    [System.Serializable]
	public class RadioButtonAndUI {
		public string name;
		public RadioButton button;
		public GameObject uiObject;
        public GameObject notificationLabel;

        private bool _inUse;

        public bool InUse {
            get {
                return _inUse;
            }
            // Toggles the button's GameObject. The stored flag does not reflect the object's
            // initial active state until the setter has been used.
            set {
                _inUse = value;
                button.gameObject.SetActive(value);
            }
        }
	}

}
