/*
 * Unity component on each managed UI object that drives it through the state manager. On Awake it
 * finds the IUIManaged component on the same object, takes the object name as ResourceId and
 * starts an empty history stack; HUD-type controllers also register with the manager on Start and
 * are repositioned on every enable. ShowUI and HideUI hand the UI a completion callback and
 * schedule a timeout that forces completion if the callback never comes, and while either runs
 * further show or hide calls are ignored. Completion clears the flag, pops non-HUD UIs from the
 * manager and raises the internal completion events.
 */
using System;
using System.Collections.Generic;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client.Events;
using Belvevik.StateManager.Manager;
using Belvevik.StateManager.Utils;
using UnityEngine;

namespace Belvevik.StateManager.Client {
    public class UIController : MonoBehaviour {
        public GameObject Parent { get; set; }
        /// <summary>
        /// Set by ShowUI and HideUI and cleared in ShowCompleted and HideCompleted; ShowingOrHiding
        /// combines them to block overlapping transitions.
        /// </summary>
        public bool Showing { get; protected set; }
        public bool Hiding { get; protected set; }

        public bool ShowingOrHiding {
            get { return Showing || Hiding; }
        }

        public List<String> NotificationUIDList { get; set; }
        public bool AutoAckNotifications { get; set; }

        public bool TemporaryCopy { get; set; }

        public Stack<HistoryState> ScreenHistoryStates { get; set; }

        private void Awake() {
            NotificationUIDList = new List<string>();
            AutoAckNotifications = true;
            Showing = false;
            Hiding = false;
            _context = UIStateManagerContext.Instance;
            _context.Log(SMLogLevel.DEBUG, "UIController::Awake(): " + gameObject.name + " InstanceID: " +
                                           gameObject.GetInstanceID() + " Time: " + Time.time);
            // Looked up once here; when missing, an error is logged and every later call that
            // forwards to the UI returns early.
            _ui = gameObject.GetComponent(typeof(IUIManaged)) as IUIManaged;
            if (_ui == null) {
                _context.Log(SMLogLevel.ERROR, "UIController::Awake(): Failed to cast UI to IUIManaged interface.  " +
                                               "Please ensure the " + gameObject +
                                               " UI implements IUIManaged!");
            }

            // ResourceId starts as the GameObject name and is what the completion events and
            // timeout warnings report.
            ResourceId = gameObject.name;
            ScreenHistoryStates = new Stack<HistoryState>();
        }

        private void Start() {
            // Only HUD controllers are added to the manager's HudObjects; the cast requires the
            // context's manager to be the concrete UIStateManager.
            if (TypeOfUI == UITypes.HUD) {
                ((UIStateManager) _context.UIStateManager()).HudObjects.Add(this);
            }
        }

        private void OnEnable() {
            _context.Log(SMLogLevel.DEBUG, "UIController::OnEnable(): " + gameObject.name + " InstanceID: " +
                                           gameObject.GetInstanceID() + " Time: " + Time.time);
            // Runs on every activation, not just the first, so a HUD is repositioned each time it
            // is re-enabled.
            if (TypeOfUI == UITypes.HUD) {
                ((UIStateManager) _context.UIStateManager()).SetHUDPosition(this);
            }
        }

        private void OnDisable() {
            _context.Log(SMLogLevel.DEBUG, "UIController::OnDisable(): " + gameObject.name + " InstanceID: " +
                                           gameObject.GetInstanceID() + " Time: " + Time.time);
        }

        private void OnDestroy() {
            _context.Log(SMLogLevel.DEBUG, "UIController::OnDestroy(): " + gameObject.name + " InstanceID: " +
                                           gameObject.GetInstanceID() + " Time: " + Time.time);
        }

        public bool HasBgCollider {
            get { return _hasBgCollider; }
            set { _hasBgCollider = value; }
        }

        public bool CloseOnBgClick {
            get { return _closeOnBgClick; }
            set { _closeOnBgClick = value; }
        }


        public UITypes TypeOfUI {
            get { return _type; }

            set { _type = value; }
        }

        public SceneAnchor Anchor {
            get { return _anchorType; }

            set { _anchorType = value; }
        }

        public UIPopupPriority Priority {
            get { return _priority; }

            set { _priority = value; }
        }

        public bool AutoCacheAfterHide {
            get { return _autoCacheAfterHide; }

            set { _autoCacheAfterHide = value; }
        }

        public bool LockHudActiveState {
            get { return _lockHudActiveState; }

            set { _lockHudActiveState = value; }
        }

        public bool Animated {
            get { return _animated; }

            set { _animated = value; }
        }

        public bool IgnoreBackButton {
            get { return _ignoreBackButton; }

            set { _ignoreBackButton = value; }
        }

        public string ResourceId { get; set; }

        /// <summary>
        /// Replaces the serialized prefab values with the caller's; null leaves the prefab settings
        /// as they are. Parent, Arguments and LockHudActiveState are not touched, and the
        /// notification list is taken by reference.
        /// </summary>
        public void OverridePrefabSettings(ControllerData data) {
            if (data == null)
                return;

            _anchorType = data.Anchor;
            _autoCacheAfterHide = data.AutoCacheAfterHide;
            _hasBgCollider = data.HasBgCollider;
            _priority = data.Priority;
            _type = data.TypeOfUI;
            _animated = data.Animated;

            NotificationUIDList = data.NotificationUIDList;
            AutoAckNotifications = data.AutoAckNotifications;
            _closeOnBgClick = data.CloseOnBgClick;
            _ignoreBackButton = data.IgnoreBackButton;
        }

        public void InitUIFromCache(object[] args) {
            // Returns without doing anything when there is no IUIManaged or the GameObject is
            // gone; errors thrown by the UI are logged, not rethrown.
            if (_ui == null || gameObject == null) {
                return;
            }

            try {
                _ui.InitUIFromCache(args);
            }
            catch (Exception ex) {
                _context.Log(SMLogLevel.ERROR,
                    "UIController::InitUIFromCache(): The UI " + gameObject.name + " threw an error (" +
                    ex.ToString() + ")");
            }
        }

        public void ShowUI() {
            if (_ui == null || gameObject == null) {
                return;
            }

            // A call while a show or hide is still running is dropped: calling ShowUI twice in a
            // row runs the UI's show once.
            if (!ShowingOrHiding) {
                Showing = true;

                try {
                    // ShowCompleted is the callback the UI calls when its show finishes; if the UI
                    // throws, the error is logged and the timeout below is still scheduled, so
                    // Showing is cleared later anyway.
                    _ui.ShowUI(ShowCompleted);
                }
                catch (Exception ex) {
                    _context.Log(SMLogLevel.ERROR,
                        "UIController::ShowUI(): The UI " + gameObject.name + " threw an error (" + ex.ToString() +
                        ")");
                }

                // Both timeouts are cancelled first so a stale one from an earlier transition
                // cannot complete this one. Non-animated UIs complete after 0.01 s; animated ones
                // after StateManagerUtils.MaxShowHideTimeout seconds unless they call back sooner.
                CancelInvoke("ShowTimeout");
                CancelInvoke("HideTimeout");
                Invoke("ShowTimeout", _animated ? StateManagerUtils.MaxShowHideTimeout : 0.01f);
            }
        }

        public void HideUI() {
            if (_ui == null || gameObject == null) {
                return;
            }

            if (!ShowingOrHiding) {
                Hiding = true;

                try {
                    _ui.HideUI(HideCompleted);
                }
                catch (Exception ex) {
                    _context.Log(SMLogLevel.ERROR,
                        "UIController::HideUI(): The UI " + gameObject.name + " threw an error (" + ex.ToString() +
                        ")");
                }

                CancelInvoke("ShowTimeout");
                CancelInvoke("HideTimeout");
                Invoke("HideTimeout", _animated ? StateManagerUtils.MaxShowHideTimeout : 0.01f);
            }
            // History is cleared on every HideUI call, including ones dropped because a transition
            // was already running.
            ScreenHistoryStates.Clear();
        }

        public void ReturnUIToCache() {
            if (_ui == null || gameObject == null) {
                return;
            }

            try {
                _ui.ReturnUIToCache();
            }
            catch (Exception ex) {
                _context.Log(SMLogLevel.ERROR,
                    "UIController::ReturnUIToCache(): The UI " + gameObject.name + " threw an error (" + ex.ToString() +
                    ")");
            }
            ScreenHistoryStates.Clear();
        }

        /// <summary>
        /// Fallback when the UI has not called back: warns only for animated UIs, since for
        /// non-animated ones the 0.01 s timeout is the normal completion path, then completes with
        /// a null component.
        /// </summary>
        private void ShowTimeout() {
            if (Animated) {
                _context.Log(SMLogLevel.WARN,
                    "UIController:ShowTimeout(): UI " + ResourceId + " did not respond in " +
                    StateManagerUtils.MaxShowHideTimeout + " seconds with its show animation complete callback! (" +
                    Time.time + ")");
            }

            ShowCompleted(null);
        }

        /// <summary>
        /// Cancels the pending timeout, clears Showing, then raises the internal shown-complete
        /// event and the public spinner-hide event; the component argument is not used.
        /// </summary>
        private void ShowCompleted(MonoBehaviour component) {
            CancelInvoke("ShowTimeout");
            Showing = false;
            UIStateManagerInternalEvents.TriggerOnUIShownComplete(ResourceId);
            UIStateManagerEvents.TriggerOnSpinnerHide();
        }

        private void HideTimeout() {
            if (Animated) {
                _context.Log(SMLogLevel.WARN,
                    "UIController:HideTimeout(): UI " + ResourceId + " did not respond in " +
                    StateManagerUtils.MaxShowHideTimeout + " seconds with its hide animation complete callback! (" +
                    Time.time + ")");
            }

            HideCompleted(null);
        }

        /// <summary>
        /// Hiding is cleared first, then a non-HUD UI is popped from the manager before the
        /// internal hidden-complete event fires; HUD controllers are not popped here.
        /// </summary>
        private void HideCompleted(MonoBehaviour component) {
            CancelInvoke("HideTimeout");
            Hiding = false;
            if (TypeOfUI != UITypes.HUD) {
                ((UIStateManager) _context.UIStateManager()).Pop(this);
            }

            UIStateManagerInternalEvents.TriggerOnUIHiddenComplete(ResourceId);
        }

        /// <summary>
        /// Serialized prefab defaults, editable in the inspector and overwritten by
        /// OverridePrefabSettings; they match ControllerData's defaults except that _anchorType has
        /// no initializer and starts at the enum's zero value.
        /// </summary>
        [SerializeField] private bool _autoCacheAfterHide = true;

        [SerializeField] private UIPopupPriority _priority = UIPopupPriority.MEDIUM;

        [SerializeField] private UITypes _type = UITypes.PANEL;

        [SerializeField] private SceneAnchor _anchorType;
        [SerializeField] private bool _hasBgCollider = true;
        [SerializeField] private bool _closeOnBgClick = true;
        /// <summary>
        /// LockHudActiveState has no ControllerData counterpart, so only the prefab or a direct
        /// property set changes it.
        /// </summary>
        [SerializeField] private bool _lockHudActiveState = true;
        [SerializeField] private bool _animated = true;

        [SerializeField] private bool _ignoreBackButton;

        private UIStateManagerContext _context;
        private IUIManaged _ui;
    }
}
