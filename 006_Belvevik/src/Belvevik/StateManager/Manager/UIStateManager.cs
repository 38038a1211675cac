using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Collections;
using Belvevik.StateManager.Utils;
using Belvevik.StateManager.Client.Events;

namespace Belvevik.StateManager.Manager
{
	/// <summary>
	/// Class that handles logic related to ensuring that there is only 
	/// on-screen at any one time and that every popup is brought forward,
	/// with Z depth, to the top of the current popup z and the one pushed behind
	/// so the stack is maintained. Intended to prevent overlaps and allow for easier
	/// UI management in game.
	/// </summary>
	public class UIStateManager : IUIStateManager {

		private UIStack _uiStack;
		private UICache _uiCache;
		/// <summary>
		/// Notifications wait here, ordered by the comparer given in the constructor. A tie on
		/// priority is broken by the push count stored with each entry.
		/// </summary>
		private PriorityQueue<NotificationData> _notificationQueue;
		private int _queuePushCount;
		private UIController _currentNotification;
		private CachedSceneAnchors _anchors;
		private float _hudDepthStart;
		private bool _hudActive;
		private int _hudXPos;
		private int _hudWidth;
		private int _hudHeight;
		private float _activeScreenWidth;
		private float _activeScreenHeight;
		private bool _inUse;
		private List<string> _spamResourceIdList = new List<string>();

		/// <summary>
		/// Initializes a new instance of the <see cref="UIStateManager"/> class.
		/// </summary>
		/// <param name="backZPos">Back Z position.</param>
		/// <param name="frontZPos">Front Z position.</param>
		/// <param name="zMinSpacePerUI">Minimum Z space per UI.</param>
		/// <param name="zMaxSpacePerUI">Maximum Z space per UI.</param>
		/// <param name="hudBackPos">Hud back position.</param>
		public UIStateManager(float backZPos, float frontZPos, float zMinSpacePerUI, float zMaxSpacePerUI, float hudBackPos) {
			_uiStack = new UIStack (backZPos, frontZPos, zMinSpacePerUI, zMaxSpacePerUI, hudBackPos);
			_notificationQueue = new PriorityQueue<NotificationData> (new NotificationDataPriorityComparer ());
			// The counter starts at 1 and goes up once per queued notification. Earlier pushes get
			// smaller numbers, so equal priorities come out first-come first-served.
			_queuePushCount = 1;
			_currentNotification = null;
			SceneComponents = new Dictionary<string, Component> ();
			_hudDepthStart = hudBackPos;
			_anchors = new CachedSceneAnchors ();
			HudObjects = new List<UIController> ();
			_hudActive = true;
			BackButtonEnabled = true;
			CurrentlyShowingOrHidingResourceId = string.Empty;
		}

		/// <inheritdoc/>
		public bool BGVisualDebug { set { this._uiStack.BGVisualDebugMode = value;  } }
		/// <inheritdoc/>
		public Sprite BGVisualAsset { set { this._uiStack.BGVisualAsset = value; } }

		/// <summary>
		/// Setups the scene holder.
		/// </summary>
		/// <param name="parent">Parent.</param>
		public void SetupSceneHolder(Transform parent = null) {
			// Only one cache holder exists per scene. It is found by tag, and the tag must be
			// defined in Unity's tag settings or setting it fails.
			GameObject go = GameObject.FindGameObjectWithTag (UICache.CACHE_GO_NAME);
			if (go == null) {
				go = new GameObject (UICache.CACHE_GO_NAME);
				go.AddComponent<UICache>();
				go.tag = UICache.CACHE_GO_NAME;
				go.transform.parent = parent != null ? parent : UIStateManagerContext.Instance.CacheParent();
				StateManagerUtils.ResetTransform (go);
			} 
			_uiCache = go.GetComponent<UICache> ();
			
			// The back-button input handler is added only on these platforms, and never twice on
			// the same holder.
			if (Application.platform == RuntimePlatform.Android ||
				Application.platform == RuntimePlatform.OSXWebPlayer ||
				Application.platform == RuntimePlatform.WP8Player ||
				Application.platform == RuntimePlatform.WindowsWebPlayer || 
				Application.platform == RuntimePlatform.OSXEditor ||
				Application.platform == RuntimePlatform.WindowsEditor) {
				// Add input listener to cache holder
				// Currently our focus is Android... and of course for our editor hotkeys Windows and Mac are allowed as well
				HistoryStateInputHandler inputHandler = go.GetComponent<HistoryStateInputHandler> ();
				if (inputHandler == null) {
					inputHandler = go.AddComponent<HistoryStateInputHandler> ();
				}
			}
		}

		/// <inheritdoc/>
		public void SetMinMaxZ(float backZ, float frontZ) {
			_uiStack.EndZPos = frontZ;
			_uiStack.StartZPos = backZ;
		}

		/// <summary>
		/// Gets the hud objects.
		/// </summary>
		/// <value>The hud objects.</value>
		public List<UIController> HudObjects { get; protected set; }
		/// <summary>
		/// Gets or sets the scene components.
		/// </summary>
		/// <value>The scene components.</value>
		public Dictionary<string, Component> SceneComponents { get; set; }
		/// <summary>
		/// Gets or sets the currently showing or hiding resource identifier.
		/// We do things differently if we have a resourceId in this field.
		/// 
		/// This is mainly because we have to wait until the current item is hiding
		/// before we show the next one as per the design requirements.
		/// </summary>
		/// <value>The currently showing or hiding resource identifier.</value>
		private string CurrentlyShowingOrHidingResourceId { get; set; }


		/// <summary>
		/// Gets the ui cached manager object.
		/// </summary>
		/// <value>The UI cache manager.</value>
		public IUICacheManager UICacheManager { get { return _uiCache; } }
		/// <summary>
		/// Gets or sets a value indicating whether the back button is enabled.
		/// </summary>
		/// <value><c>true</c> if back button enabled; otherwise, <c>false</c>.</value>
		public bool BackButtonEnabled { get; set; }

		/// <summary>
		/// Setups the scene cache and clears everything from the last setup.
		/// </summary>
		/// <param name="parent">Parent component.</param>
		public void SetupSceneCache(Transform parent = null) {

			// Create asset holder first if its not there
			SetupSceneHolder(parent);
			// State is reset after the holder exists. The handlers are removed and then added
			// again so repeated setups do not subscribe twice.
			ResetAllState ();

			// Set our flag for close delays
			UIStateManagerInternalEvents.OnUIShownCompleteDelegate -= OnUIShownCompleted;
			UIStateManagerInternalEvents.OnUIShownCompleteDelegate += OnUIShownCompleted;
			UIStateManagerInternalEvents.OnUIHiddenCompleteDelegate -= OnUIHiddenCompleted;
			UIStateManagerInternalEvents.OnUIHiddenCompleteDelegate += OnUIHiddenCompleted;
		}

		/// <summary>
		/// Resets all state.
		/// </summary>
		private void ResetAllState() {
			if (_uiStack != null) {
				_uiStack.Clear();
				// The blocker is rebuilt from the last stored HUD and screen sizes, so earlier
				// calls to SetHudScreenBlockers stay in effect.
				_uiStack.SetupBackgroundBlocker (_hudXPos, _hudWidth, _hudHeight, _activeScreenWidth, _activeScreenHeight, _inUse);
			}

			if (SceneComponents != null) {
				SceneComponents.Clear ();
			}

			_anchors.Reset();

			UIStateManagerEvents.ResetEvents ();
			UIStateManagerInternalEvents.ResetEvents ();

			HudObjects.Clear ();
			_hudActive = true;
			BackButtonEnabled = true;
			CurrentlyShowingOrHidingResourceId = string.Empty;
		}

		/// <summary>
		/// Clears the cache of UI Popups and attempts to destroy them.
		/// </summary>
		public void ClearCache() {
			if (_notificationQueue != null) {
				_notificationQueue.Clear ();
			}
			if (_uiStack != null) {
				_uiStack.Clear ();
			}
			if (_uiCache != null) {
				_uiCache.UnloadAll ();
			}
			CurrentlyShowingOrHidingResourceId = string.Empty;
		}


		/// <summary>
		/// Returns the number of UI Popups overlaid on top of one another.  
		/// This refers to all floating UI so HUD doesn't count.  Notifications should 
		/// have their own of these elements.
		/// </summary>
		/// <returns>The Overlay Count</returns>
		public int GetUIOverlayCount() {
			return _uiStack.Stack.Count;
		}

		/// <summary>
		/// Determines if this UI is already in the Stack.  The parameter should be a reference
		/// to a GameObject that has a UIController attached.
		/// </summary>
		/// <returns>Checks if UI is in stack</returns>
		/// <param name="controller">Controller object to check for in the stack</param>
		public bool IsInStack(UIController controller) {
			if (controller == null) {
				return false;
			}

			foreach (UIController uiObj in _uiStack.Stack) {
				if (controller.Equals(uiObj)) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Gets from stack.
		/// </summary>
		/// <returns>From stack.</returns>
		/// <param name="resourceId">Resource identifier.</param>
		public GameObject GetFromStack(string resourceId) {
			if (string.IsNullOrEmpty(resourceId)) {
				return null;
			}
			foreach (UIController uiObj in _uiStack.Stack) {
				if (uiObj.ResourceId != null && uiObj.ResourceId.Equals(resourceId)) {
					return uiObj.gameObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Determines whether this instance is on top the specified contObject.
		/// See: https://unity3d.com/learn/tutorials/topics/best-practices/developing-ui-user-interface
		/// </summary>
		/// <returns><c>true</c> if this instance is on top the specified contObject; otherwise, <c>false</c>.</returns>
		/// <param name="contObject">Cont object.</param>
		public bool IsOnTop(UIController contObject) {
			return _uiStack.Stack.Count > 0 && _uiStack.Stack.Peek().Equals(contObject);
		}

		/// <summary>
		/// Determines whether any dialog is on top.
		/// </summary>
		/// <returns><c>true</c> if is any dialog on top; otherwise, <c>false</c>.</returns>
		public bool IsAnyDialogOnTop() {
			if (GetUIOverlayCount () == 0) {
				return false;
			}
			string resourceId = GetPanelIdOnTop ();
			// This assumes the top panel has a resourceId that GetFromStack can find. A null or
			// empty id gives null, and GetComponent on it would throw.
			return GetFromStack (resourceId).GetComponent<UIController> ().TypeOfUI == UITypes.DIALOG;
		}

		/// <summary>
		/// Loads and associates the given resourceId to an UI Handler controller.  Handles attaching the
		/// given popup onto the given cache.  You should call this method when you need to load a popup of some
		/// kind to display it.
		/// 
		/// Otherwise if the number or popups goes above the popup limit then there will be no room and an assert
		/// in the console.
		/// </summary>
		/// <returns>Object that resource maps to, null if not available</returns>
		/// <param name="resourceId">Resource identifier.</param>
		/// <param name="overrideData">Controller override data.  This will override anything set on the prefab.</param>
		/// <param name="args">Arguments.</param>
		public GameObject InstantiateUI(string resourceId, ControllerData overrideData, params object[] args) {
			return InstantiateHelper (resourceId, overrideData, args);
		}

		/// <summary>
		/// Loads and associates the given resourceId to an UI Handler controller.  Handles attaching the
		/// given popup onto the given cache.  You should call this method when you need to load a popup of some 
		/// kind to display it.		
		/// 
		/// Otherwise if the number or popups goes above the popup limit then there will be no room and an assert
		/// in the console.
		/// </summary>
		/// <returns>Object that resource maps to, null if not available</returns>
		/// <param name="resourceId">Resource identifier that was registered with the data reference object</param>
		/// <param name="args">Arguments, Optional param for injecting data into the UI component before loaded, will be passed on to the components InitUIFromCache method.</param>
		public GameObject InstantiateUI(string resourceId, params object[] args) {
			return InstantiateHelper (resourceId, null, args);
		}

		/// <summary>
		/// Loads and associates the given resourceId to an UI Handler controller.  Handles attaching the
		/// given popup onto the given cache.  You should call this method when you need to load a popup of some
		/// kind to display it.
		/// 
		/// Otherwise if the number or popups goes above the popup limit then there will be no room and an assert
		/// in the console.
		/// </summary>
		/// <returns>Object that resource maps to, null if not available</returns>
		/// <param name="resourceId">Resource identifier.</param>
		/// <param name="args">Arguments.</param>
		public GameObject InstantiateUI(string resourceId, List<object> args) {
			return InstantiateUI (resourceId, args.ToArray());
		}

		/// <summary>
		/// Loads and associates the given resourceId to an UI Handler controller.  Handles attaching the
		/// given popup onto the given cache.  You should call this method when you need to load a popup of some
		/// kind to display it.
		/// 
		/// Otherwise if the number or popups goes above the popup limit then there will be no room and an assert
		/// in the console.
		/// </summary>
		/// <returns>Object that resource maps to, null if not available</returns>
		/// <param name="resourceId">Resource identifier.</param>
		/// <param name="args">Arguments.</param>
		public GameObject InstantiateUI(string resourceId, ControllerData data, List<object> args) {
			return InstantiateUI (resourceId, data, args.ToArray());
		}

		/// <summary>
		/// Returns a GameObject to it's parent.  Please note that you should never call ```Destroy``` on a GameObject,
		/// instead call this method which will remove it from the various stacks (if is on there).  This handles possible
		/// null reference issues and null checks for the UIController.
		/// 
		/// After the GameObject has been destroyed it will also cause the next Notification to load and show due to the
		/// back to back nature of the Notification UI types.
		/// 
		/// As of version 1.0.4 it will also restack the cached popups.  This will allow this stack manager to show more popups
		/// than are available.
		/// </summary>
		/// <param name="go">GameObject</param>
		public void ReturnUIToCache(GameObject go) {
			if (go == null) {
				UIStateManagerContext.Instance.Log (SMLogLevel.WARN, "UIStateManager::DestroyUI(): Can't destroy as NULL reference supplied");
				return;
			}

			UIController controller = go.GetComponent<UIController> ();

			if (controller == null) {
				throw new MissingComponentException (string.Format("UIStateManager cannot destroy {0} as it does not have a UIController component", go.name));
			}

			string resourceId = controller.ResourceId;

			// Reset the UI
			controller.ReturnUIToCache ();

			// Reset Transform to back to default as well
			if (controller.TemporaryCopy) {
				StateManagerUtils.GameObjectDestroy (controller.gameObject);
			} else {
				_uiCache.Attach (resourceId);
			}

			bool hadNotification = _currentNotification != null;
			// This is cleared before the queue is processed, so a new current notification set by
			// ProcessNotificationQueue is kept even when it is the same cached instance.
			if (_currentNotification != null && _currentNotification.Equals (controller)) {
				_currentNotification = null;
			}
			// Optimization check to see if we have a queue of popups waiting to show... only
			// run at this point if we finished showing all the popups OR the UI returned
			// was the current notification.  We have to check both because when you have more
			// than one notification showing at the same time this becomes important to check for.
			if (hadNotification && _uiStack.Stack.Count == 0 && _uiStack.ShowHideQueue.Count == 0) {
				ProcessNotificationQueue (resourceId);
			}
		}

		/// <summary>
		/// Processes the notification queue, dequeues and displays it from the popup queue. Calls to this should
		/// be made on destroy of the last UI popup or when the stack of popups is empty
		/// </summary>
		/// <param name="currentResourceId">Current resource identifier.</param>
		private void ProcessNotificationQueue(string currentResourceId = null) {
			if (_notificationQueue.Count == 0) {
				_currentNotification = null;
				return;
			}

			// The head of the queue is left in place while the same resourceId is still on the
			// stack. It is retried on a later return or check.
			if (IsShowing (_notificationQueue.Peek ().ResourceId)) {
				// There is a Notification in SHOW, skip for now
				UIStateManagerContext.Instance.Log (SMLogLevel.INFO, string.Format ("UIStateManager::ProcessNotificationQueue(): Notification {0} is already in use so will show later", _notificationQueue.Peek().ResourceId));
				return;
			}

			NotificationData notifyData = _notificationQueue.Pop ();
			// Detach gives null if the panel is still out of the cache. If that entry is the same
			// panel just returned, the retry waits MaxShowHideTimeout. Otherwise the entry has
			// already been popped and is dropped.
			UIController controller = _uiCache.Detach(notifyData.ResourceId);
			if (controller != null) {
				_currentNotification = controller;
				_currentNotification.OverridePrefabSettings (notifyData.Data);
				_currentNotification.Parent = GetParent (_currentNotification, notifyData.Data);
				_currentNotification.InitUIFromCache (notifyData.Data.Arguments);

				// Update show
				AddToShowHideList (_currentNotification, ShowHideQueueItem.Type.SHOW_UI);
			} else if (currentResourceId != null && currentResourceId.Equals(notifyData.ResourceId)) {
				// We gotta show the next popup, but likely we didnt' close properly lets show after a timeout
				StartCoroutine(ShowSamePanelAfterDelay());
			}
		}

		/// <summary>
		/// Shows the same panel after delay.
		/// </summary>
		/// <returns>Coroutine IEnumerator.</returns>
		private IEnumerator ShowSamePanelAfterDelay() {
			// This waits the longest allowed show/hide time so the previous instance can finish
			// hiding and go back to the cache before the retry.
			yield return new WaitForSeconds (StateManagerUtils.MaxShowHideTimeout);
			ProcessNotificationQueue ();
		}

		/// <summary>
		/// Shows the given UI.  Internally this needs to take the UI
		/// and attach it to the canvas as well as push it onto the Stack
		/// so its visible.  It needs to push all other objects behind it so
		/// only one UI is ever visible at any one time - so it might need
		/// to hide a visible one as well.
		/// </summary>
		/// <param name="go">Game object that was created via ```InstantiateUI()```</param>
		public void ShowUI(GameObject go) {
			if (go == null) {
				return;
			}

			UIController controller = go.GetComponent<UIController> ();

			if (controller == null) {
				throw new MissingComponentException (string.Format("UIStateManager cannot show {0} as it does not have a UIController component", go.name));
			}

			// A notification whose resourceId is already queued is not shown directly. It will
			// come out of the queue in priority order.
			if (IsNotification (controller) && NotificationQueueContains (controller.ResourceId)) {
				UIStateManagerContext.Instance.Log (SMLogLevel.INFO, string.Format ("UIStateManager::ShowUI(): Will be showing the UI {0} later once the current queue of popups are completed showing", controller.name));
				return;
			}

			AddToShowHideList (controller, ShowHideQueueItem.Type.SHOW_UI);
		}

		/// <summary>
		/// Adds to show hide list.
		/// </summary>
		/// <param name="controller">Controller.</param>
		/// <param name="type">Type.</param>
		private void AddToShowHideList(UIController controller, ShowHideQueueItem.Type type) {
			// We now should add this to the hide hide item list ... this should be in order of acendance so that we get
			// a correct read of the stack when trying to determine things on show
			bool exists = false;
			// A show or hide request of the same type for the same resourceId is never queued
			// twice. A duplicate temporary copy is destroyed, so it does not leak.
			foreach (ShowHideQueueItem item in _uiStack.ShowHideQueue) {
				if (item._type == type && item._controller.ResourceId.Equals (controller.ResourceId)) {
					exists = true;
					break;
				}
			}

			// We don't want to add something in here twice, so just ensure to bail
			if (exists) {
				// Free up if a copy was created
				if (controller.TemporaryCopy) {
					StateManagerUtils.GameObjectDestroy (controller.gameObject);
				}
				return;
			}

			// Showing an exclusive panel cancels pending shows and sends their panels back to the
			// cache. It then queues a hide for every stacked panel ahead of its own show, so
			// nothing stays visible or pops up after it.
			if (type == ShowHideQueueItem.Type.SHOW_UI && controller.TypeOfUI == UITypes.EXCLUSIVE_PANEL) {
				// We notice that we have an exclusive UI rendering to show, we need to hide anything
				// in front of it now - this implies that the stack should have everything off it
				
				// Also we need to clear out the Show UI, otherwise it will show up after.  This is important for smooth transitions between exclusive windows
				if (_uiStack.ShowHideQueue.Count > 0) {
					// Matching items are gathered first and removed afterwards, because changing a
					// List while enumerating it throws.
					List<ShowHideQueueItem> itemsToCache = new List<ShowHideQueueItem> (_uiStack.ShowHideQueue.Count);
					foreach (ShowHideQueueItem item in _uiStack.ShowHideQueue) {
						if (item._type == ShowHideQueueItem.Type.SHOW_UI) {
							itemsToCache.Add (item);
						}
					}

					foreach (ShowHideQueueItem item in itemsToCache) {
						_uiStack.ShowHideQueue.Remove (item);
						_uiCache.Attach (item._controller.ResourceId);
					}
					itemsToCache.Clear ();
				}
				
				// First lets hide everything in the stack but not necessarily pop it off
				foreach (UIController stackItem in _uiStack.Stack) {
					_uiStack.ShowHideQueue.Add (new ShowHideQueueItem (stackItem, ShowHideQueueItem.Type.HIDE_UI));
				}
			}

			// Now lets hide and show or show with slide-in slide out animations
			_uiStack.ShowHideQueue.Add(new ShowHideQueueItem(controller, type));
		}

		/// <summary>
		/// Raises the UI shown completed event.  Clears out the 
		/// internal resourceId.
		/// </summary>
		/// <param name="resourceId">Resource identifier.</param>
		private void OnUIShownCompleted(string resourceId) {
			CurrentlyShowingOrHidingResourceId = string.Empty;
		}

		/// <summary>
		/// Raises the UI hidden completed event.  Clears out the 
		/// internal resourceId.  Also will kick off an update
		/// to the main show/hide stack manager to process another
		/// show/hide event.
		/// </summary>
		/// <param name="resourceId">Resource identifier.</param>
		private void OnUIHiddenCompleted(string resourceId) {
			CurrentlyShowingOrHidingResourceId = string.Empty;
			ProcessShowHideList ();
		}

		/// <summary>
		/// Processes the show hide list.
		/// </summary>
		public void ProcessShowHideList() {
			// Skip if we are busy
			if (!string.IsNullOrEmpty (CurrentlyShowingOrHidingResourceId)) {
				return;
			}

			if (_uiStack.ShowHideQueue.Count > 0) {
				ShowHideQueueItem item = _uiStack.ShowHideQueue[0];
				UIController controller = item._controller;
				
				if (item._type == ShowHideQueueItem.Type.SHOW_UI) {
					CurrentlyShowingOrHidingResourceId = controller.ResourceId;
					// Each new panel is placed one MaxZPerUI in front of the current top. Dialogs
					// ignore this and use the fixed DialogZPos.
					float depth = _uiStack.GetTopStackZ () - _uiStack.MaxZPerUI;
					
					// Dialogs get a fixed depth
					if (item._controller.TypeOfUI == UITypes.DIALOG) {
						depth = StateManagerUtils.DialogZPos;
					}

					// Currently this is being pushed on the show, but I think maybe its better to push it on the
					// hide as this will give the hidden popup its proper dimensions
					Push (controller);
					StateManagerUtils.SetGOCacheState(controller.gameObject, UICacheManager.Mode, true);
					AttachToScene (controller, depth, controller.Parent);

					// Draw and move the UI Blocker popup (only if visible, based on what type of controller we have)
					if (controller.HasBgCollider) {
						_uiStack.SetBackgroundBlockerPosition (controller.gameObject.transform.localPosition.z);
					}

					UIStateManagerEvents.TriggerOnUIShown (controller.ResourceId);
					controller.ShowUI ();
				} else if (item._type == ShowHideQueueItem.Type.HIDE_UI) {
					CurrentlyShowingOrHidingResourceId = controller.ResourceId;
					// The hidden event reports the resourceId that will become the top, which is
					// the second element of the stack.
					UIStateManagerEvents.TriggerOnUIHidden (controller.ResourceId, GetNextResourceIdOnStack());

					// Only remove notouched notifications, otherwise handler should do it
					if (IsNotification (controller) || controller.AutoAckNotifications) {
						if (controller.NotificationUIDList.Count > 0) {
							UIStateManagerEvents.TriggerOnNotificationSeen (controller.NotificationUIDList);
						}
					}
					controller.HideUI ();
				} 
				
				// The head item is removed only after it has been processed. Count is checked
				// again because the show or hide calls above may already have emptied the queue.
				if (_uiStack.ShowHideQueue.Count > 0) {
					_uiStack.ShowHideQueue.RemoveAt (0);
				}
			} 
		}
		
		/// <summary>
		/// Gets the next resource identifier on stack.
		/// </summary>
		/// <returns>The next resource identifier on stack.  Will be null if nothing.</returns>
		private string GetNextResourceIdOnStack() {
			int stackCount = _uiStack.Stack.Count;
			// With one panel or none there is no next entry, so the result is null.
			if (stackCount <= 1) {
				return null;
			}

			int counter = 0;
			string resourceId = null;
			// Stack enumeration runs from the top down, so index 1 is the panel directly under the
			// top.
			foreach (UIController controller in _uiStack.Stack) {
				if (counter == 1) {
					resourceId = controller.ResourceId;
					break;
				}
				counter++;
			}
			return resourceId;
		}

		/// <summary>
		/// Hides the given UI.  Internally this needs to take the UI and
		/// remove it from the stack, if its currently active.
		/// </summary>
		/// <param name="go">Game object that was created via ```InstantiateUI()```</param>
		public void HideUI(GameObject go) {
			if (go == null) {
				return;
			}

			UIController controller = go.GetComponent<UIController> ();

			if (controller == null) {
				throw new MissingComponentException (string.Format("UIStateManager cannot hide {0} as it does not have a UIController component", go.name));
			}
			
			AddToShowHideList (controller, ShowHideQueueItem.Type.HIDE_UI);
		}

		/// <summary>
		/// Determines whether this instance is showing notification the specified notificationUID.
		/// </summary>
		/// <returns><c>true</c> if this instance is showing notification the specified notificationUID; otherwise, <c>false</c>.</returns>
		/// <param name="notificationUID">Notification U.</param>
		public bool IsShowingNotification(string notificationUID) {
			if (string.IsNullOrEmpty (notificationUID)) {
				return false;
			}

			if (_currentNotification != null && IsNotification (_currentNotification) && _currentNotification.NotificationUIDList.Count > 0 && _currentNotification.NotificationUIDList.Contains (notificationUID)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether this instance is queued notification the specified notificationUID.
		/// </summary>
		/// <returns><c>true</c> if this instance is queued notification the specified notificationUID; otherwise, <c>false</c>.</returns>
		/// <param name="notificationUID">Notification U.</param>
		public bool IsQueuedNotification(string notificationUID) {
			return GetQueuedPopup (notificationUID) != null;
		}

		/// <summary>
		/// Gets the queued popup.
		/// </summary>
		/// <returns>The queued popup.</returns>
		/// <param name="notificationUID">Notification U.</param>
		private NotificationData GetQueuedPopup(string notificationUID) {
			if (string.IsNullOrEmpty (notificationUID)) {
				return null;
			}
			foreach (NotificationData obj in _notificationQueue) {
				if (obj.Data.NotificationUIDList.Contains (notificationUID))
					return obj;
			}
			return null;
		}

		/// <summary>
		/// Updates the queued notification.
		/// </summary>
		/// <param name="notificationUIDList">Notification data reference, the same ones that would be send to the Notification Parent Controller handler,
		/// please note that this can be more than one (i.e., if user established a one-to-many relationship).</param>
		/// <param name="data">The controller data.</param>
		/// <param name="args">Arguments to send.</param>
		public void UpdateQueuedNotification(List<string> notificationUIDList, ControllerData data, params object[] args) {
			NotificationData popupData = null;
			foreach (string uid in notificationUIDList) {
				popupData = GetQueuedPopup (uid);
				if (popupData != null) {
					break;
				}
			}
			if (popupData == null) {
				return;
			}
			popupData.Data = data;
			popupData.Data.Arguments = args;
			popupData.Data.NotificationUIDList = new List<string> (notificationUIDList);
		}

		/// <summary>
		/// Update the notification data map.  If there is a match the data will be updated.  Please note that the notification reference is an array
		/// as we can have 1 to many notifications represented.  If any of the notification UIDs match in the queue then we update it.
		/// </summary>
		/// <param name="uuid">Notification data reference, one of more, whatever you decided.  We go with the first one found.</param>
		/// <param name="data">Arguments 1 (can be anything).</param>
		/// <param name="args">Arguments provided</param>
		private bool UpdateNotification(string uuid, ControllerData data, params object[] args) {
			foreach (NotificationData obj in _notificationQueue) {
				if (obj.Data.NotificationUIDList.Contains (uuid)) {
					obj.Data = data;
					obj.Data.Arguments = args;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the default controller data.
		/// </summary>
		/// <returns>The default controller data.</returns>
		/// <param name="resourceId">Resource identifier.</param>
		public ControllerData GetDefaultControllerData(string resourceId) {
			if (string.IsNullOrEmpty (resourceId) || !_uiCache.CacheDict.ContainsKey (resourceId)) {
				return null;
			}
			return new ControllerData (_uiCache.CacheDict [resourceId]._prefabConfig);
		}

		/// <summary>
		/// Sets the hud active.
		/// </summary>
		/// <param name="active">If set to <c>true</c> active.</param>
		public void SetHudActive(bool active)  {
			// HUD objects are toggled only on a real change. Objects with LockHudActiveState keep
			// their current active state.
			if (active != _hudActive) {
				_hudActive = active;
				foreach (UIController controller in HudObjects) {
					if (!controller.LockHudActiveState) {
						StateManagerUtils.GameObjectSetActive (controller.gameObject, active);
					}
				}
				UIStateManagerEvents.TriggerOnHudActiveChange (active);
			}
		}

		/// <summary>
		/// Determines whether this instance is hud active.
		/// </summary>
		/// <returns><c>true</c> if this instance is hud active; otherwise, <c>false</c>.</returns>
		public bool IsHudActive() {
			return _hudActive;
		}

		/// <summary>
		///  Determines whether this instance is showing the specified resourceId.
		/// 
		/// </summary>
		/// <returns><c>true</c> if this instance is showing the specified resource identifier; otherwise, <c>false</c>.</returns>
		/// <param name="resourceId">Resource identifier.</param>
		public bool IsShowing(string resourceId) {
			return GetFromStack (resourceId) != null;
		}

		/// <summary>
		/// Returns the Id of the top UI if there are any.
		/// </summary>
		/// <returns>The top UI identifier.</returns>
		public string GetPanelIdOnTop() {
			if (_uiStack.Stack.Count == 0) {
				return string.Empty;
			}
			return _uiStack.Stack.Peek ().ResourceId;
		}

		/// <summary>
		/// Gets all the resource ids on stack in no particular order.
		/// </summary>
		/// <returns>All resource ids on stack.</returns>
		public List<string> GetStackPanelIds() {
			List<string> list = new List<string> ();
			foreach (UIController controller in _uiStack.Stack) {
				list.Add (controller.ResourceId);
			}
			return list;
		}

		/// <summary>
		/// Sets the hud blocker in use.  That is the screen block blocker that prevents interaction
		/// over the top of the popup or to the UI behind the given UI blocker collider.  If this is not
		/// set up then the system will setup a default one which might be unexpected.
		/// </summary>
		/// <param name="inUse">If set to <c>true</c> in use.</param>
		public void SetHudBlockerInUse(bool inUse) {
			_inUse = inUse;
			_uiStack.SetHudBlockerInUse (_inUse);
		}

		/// <summary>
		/// Sets the background blockers.
		/// </summary>
		/// <param name="hudWidth">Colliders.</param>
		/// <param name="hudHeight">Hud height.</param>
		/// <param name="activeScreenWidth">Active screen width.</param>
		/// <param name="activeScreenHeight">Active screen height.</param>
		/// <param name="inUse">If set to <c>true</c> in use.</param>
		public void SetHudScreenBlockers(int hudXPos, 
			int hudWidth, int hudHeight, 
			float activeScreenWidth, float activeScreenHeight, bool inUse) {
			_hudXPos = hudXPos;
			_hudWidth = hudWidth;
			_hudHeight = hudHeight;
			_activeScreenWidth = activeScreenWidth;
			_activeScreenHeight = activeScreenHeight;
			_inUse = inUse;
			if (_uiStack != null) {
				_uiStack.SetHudBlockerInUse (inUse);
				_uiStack.SetHudScreenBlocker (hudXPos, hudWidth, hudHeight, activeScreenWidth, activeScreenHeight);
			}
		}

		/// <summary>
		/// Sets the full screen blockers.
		/// </summary>
		/// <param name="activeScreenWidth">Active screen width.</param>
		/// <param name="activeScreenHeight">Active screen height.</param>
		public void SetFullScreenBlockers(float activeScreenWidth, float activeScreenHeight) {
			_activeScreenWidth = activeScreenWidth;
			_activeScreenHeight = activeScreenHeight;
			_inUse = false;
			_uiStack.SetFullScreenBlockers (_activeScreenWidth, _activeScreenHeight);
		}

		/// <summary>
		/// Pops the history stack for the top most screen with a history stack.  Returns the top of that stack.  Imagine
		/// a web browser for how this should work, same premise here.  Note that a dialog can't be included in this and that 
		/// if the state cannot go back any further we will return History State with a INVALID ID and close the app, 
		/// this is a mimic of the default Android backbutton behaviors.
		/// 
		/// Also note that if a controllers screen states are all popped then it will call HideUI, internally.  On top of this
		/// the popping of a screen may cause the ScreenState handler to run, if the isBeingDestroyed flag is set then the HideUI call
		/// will not kick in (and no cleanup will happen either).
		/// </summary>
		/// <returns>The topmost screen state.</returns>
		public HistoryState PopTopmostScreenState() {
			HistoryState hs = new HistoryState (HistoryState.INVALID_ID);
			if (!BackButtonEnabled || _uiStack.Stack.Count == 0) {
				return hs;
			}

			UIController controller = _uiStack.Stack.Peek ();
			if (controller == null) {
				return hs;
			}
			
			// Dialogs, the HUD and panels that ignore back fire the close-app event instead of
			// popping history. This copies the default Android back behaviour.
			if (controller.TypeOfUI == UITypes.DIALOG || controller.TypeOfUI == UITypes.HUD || controller.IgnoreBackButton) {
				UIStateManagerEvents.TriggerOnScreenHistoryCloseApp();
				return hs;
			}

			// Stack.Pop and Peek throw InvalidOperationException when empty. Catching it leaves
			// the INVALID_ID state to signal that there is no history.
			try {
				hs = controller.ScreenHistoryStates.Pop ();
			} catch (System.InvalidOperationException) {
				// Empty history, keep the invalid state
			}

			HistoryState newState = new HistoryState (HistoryState.INVALID_ID);
			try {
				newState = controller.ScreenHistoryStates.Peek();
			} catch (System.InvalidOperationException) {
				// Empty history, keep the invalid state
			}

			int screenCount = controller.ScreenHistoryStates.Count;

			// When the last history state is popped the panel is hidden. The change event still
			// fires afterwards with a count of 0.
			if (screenCount == 0) {
				HideUI(controller.gameObject);
			}
			UIStateManagerEvents.TriggerOnControllerScreenStateChange(controller.ResourceId, false, hs, newState, screenCount);
			return hs;
		}

		/// <summary>
		/// Pushes a new state onto the top most screen that reflects a popup window.  This can only happen if a popup
		/// is already on the stack and the state is not a dialog.  This is used to mimic the history behaviors of a browser. Please
		/// also note that notifications are not supported, but these should have their own management which should be designed in way
		/// that prevents multiple notifications being on the screen at once.
		/// 
		/// If the stack is empty nothing is done at all... also if this call comes through from either a dialog or a notification.
		/// In these two cases we do not support it, as for dialogs they are one-of a kind popups that should not have overlay popups.
		/// 
		/// Elements like update confirmations should be considered dialogs and should be managed by whatever system that handles
		/// network requests.
		/// </summary>
		/// <param name="state">New state identifier.</param>
		public void PushTopmostScreenState(HistoryState state) {
			if (!BackButtonEnabled || _uiStack.Stack.Count == 0) {
				return;
			}

			// The previous state is read before the push, so the event reports the old and new
			// states correctly.
			HistoryState prevState = PeekTopmostScreenState ();

			UIController controller = _uiStack.Stack.Peek ();
			if (controller == null) {
				return;
			}
			
			if (controller.TypeOfUI == UITypes.DIALOG || controller.TypeOfUI == UITypes.HUD || controller.IgnoreBackButton) {
				return;
			}

			controller.ScreenHistoryStates.Push (state);
			UIStateManagerEvents.TriggerOnControllerScreenStateChange (controller.ResourceId, true, prevState, state, controller.ScreenHistoryStates.Count);
		}

		/// <summary>
		/// Peeks the topmost screen state.
		/// </summary>
		/// <returns>The topmost screen state.</returns>
		public HistoryState PeekTopmostScreenState() {
			HistoryState hs = new HistoryState (HistoryState.INVALID_ID);
			if (!BackButtonEnabled || _uiStack.Stack.Count == 0) {
				return hs;
			}

			UIController controller = _uiStack.Stack.Peek ();
			if (controller == null) {
				return hs;
			}
			
			if (controller.TypeOfUI == UITypes.DIALOG || controller.TypeOfUI == UITypes.HUD || controller.IgnoreBackButton) {
				return hs;
			}

			try {
				hs = controller.ScreenHistoryStates.Peek ();
			} catch (System.InvalidOperationException) {
				// Empty history, keep the invalid state
			}
			return hs;
		}

		/// <summary>
		/// Gets the size of the notification queue.
		/// </summary>
		/// <returns>The popup queue count.</returns>
		public int GetPopupQueueCount() {
			return (_notificationQueue != null ? _notificationQueue.Count : 0);
		}

		/// <summary>
		/// Places the given HUD controller at the HUD depth, which is always under the background blocker.
		/// Controllers that are not HUD types are left untouched.
		/// </summary>
		/// <param name="controller">Our UIController to position.</param>
		public void SetHUDPosition(UIController controller) {
			if (controller.TypeOfUI == UITypes.HUD) {
				Vector3 goPosition = controller.gameObject.transform.localPosition;
				goPosition.z = _hudDepthStart;
				controller.gameObject.transform.localPosition = goPosition;
			}
		}
		
		/// <summary>
		/// Push the specified controller onto the UI Stack.
		/// </summary>
		/// <param name="controller">Controller to push onto the stack.</param>
		public void Push(UIController controller) {
			if (controller == null) {
				return;
			}
			UIStateManagerContext.Instance.Log (SMLogLevel.DEBUG, string.Format ("UIStateManager::Push(): Pushing {0}", controller.gameObject.name));
			_uiStack.Stack.Push (controller);
		}

		/// <summary>
		/// Pop the specified controller off the stack, and calculates its full positions to ensure
		/// they are all in the correct state
		/// </summary>
		/// <param name="controller">Controller to pop off the stack.</param>
		public void Pop(UIController controller) {
			if (controller == null) {
				return;
			}
			if (_uiStack.Stack.Count > 0) {
				bool needsHideForShow = true;
				// When the controller is not on top, every panel above it that is idle and not
				// exclusive, dialog or notification gets a hide queued. This keeps the slide
				// animations in order.
				if (!controller.Equals (_uiStack.Stack.Peek ())) {
					needsHideForShow = false;
               
					// We should add all the other items, if they are in the stack, to the show/hide item so we can ensure all the 
					// slide animations are done correctly
					foreach (UIController stackItem in _uiStack.Stack) {
						if (controller.Equals (stackItem)) {
							break;
						}
						if (!stackItem.ShowingOrHiding && 
							stackItem.TypeOfUI != UITypes.EXCLUSIVE_PANEL && 
							stackItem.TypeOfUI != UITypes.DIALOG && 
							!StateManagerUtils.IsNotification(stackItem.TypeOfUI)) {
							UIStateManagerContext.Instance.Log (SMLogLevel.DEBUG, string.Format ("UIStateManager::Pop(): Adding {0} to ShowHideList as {1} is on top right now: ", controller.name, _uiStack.Stack.Peek().name));
							_uiStack.ShowHideQueue.Add (new ShowHideQueueItem (stackItem, ShowHideQueueItem.Type.HIDE_UI));
						}
					}
				}
				
				UIStateManagerContext.Instance.Log (SMLogLevel.DEBUG, string.Format ("UIStateManager::Pop(): Popping {0}", _uiStack.Stack.Peek().gameObject.name));
				// If the controller is on top and is also the head of the show/hide queue, that
				// pending item is dropped and the controller is removed by PopInner. Otherwise a
				// plain Pop removes the top.
				if (needsHideForShow) {
					if (_uiStack.ShowHideQueue.Count > 0) {
						if (_uiStack.ShowHideQueue [0]._controller.Equals (controller)) {
							_uiStack.ShowHideQueue.RemoveAt (0);
							foreach (UIController checkController in _uiStack.Stack) {
								if (controller.Equals (checkController)) {
									_uiStack.PopInner (controller);
									break;
								}
							}
						} else {
							_uiStack.Stack.Pop ();
						}
					} else {
						_uiStack.Stack.Pop ();
					}
				} else {
					_uiStack.PopInner (controller);
				}
				
				// Update blocker stack and setup
				_uiStack.UpdateBackgroundBlockerPositionAfterHide ();
				
				// Auto-caching runs after the blocker update, so ReturnUIToCache sees the stack
				// without this panel and can start the next notification.
				if (controller.AutoCacheAfterHide) {
					ReturnUIToCache (controller.gameObject);
				}
			}
		}
		
		/// <summary>
		/// Checks if a notification can be shown and then does so if one is in the queue to show.
		/// 
		/// This is used to check for pausing and ungraceful closures
		/// </summary>
		public void CheckToShowNotifications () {
			if (CanShowNotification ()) {
				ProcessNotificationQueue ();
			}
		}

		/// <summary>
		/// Hides the topmost UI if. its not a dialog and its got bgClick enabled.
		/// </summary>
		public void HideTopmostOnBgClick () {
			if (_uiStack.Stack.Count > 0) {
				UIController controller = _uiStack.Stack.Peek ();
				if (controller.TypeOfUI != UITypes.DIALOG && controller.CloseOnBgClick) {
					HideUI (controller.gameObject);
				}
			}
		}
		
		/// <summary>
		/// Starts the coroutine.  Will allow external objects to listen to internal events.
		/// </summary>
		/// <param name="routine">Routine to kick off.</param>
		public void StartCoroutine(IEnumerator routine) {
			if (routine != null) {
				_uiCache.StartCoroutine (routine);
			}
		}

		/// <summary>
		/// Closes all open U.
		/// </summary>
		/// <returns>The all open U.</returns>
		public IEnumerator CloseAllOpenUI() {
			List<string> ids = GetStackPanelIds ();
			foreach (string id in ids) {
				HideUI (GetFromStack (id));
			}
			// This yields one frame at a time until the stack is empty. It depends on the hides
			// actually completing and popping the panels.
			while (GetUIOverlayCount () != 0) {
				yield return null;
			}
		}

		/// <summary>
		/// Notifications the queue contains.
		/// </summary>
		/// <returns><c>true</c>, if queue contains was notificationed, <c>false</c> otherwise.</returns>
		/// <param name="resourceId">Resource identifier.</param>
		private bool NotificationQueueContains(string resourceId) {
			bool exists = false;
			foreach (NotificationData data in _notificationQueue) {
				if (data.ResourceId.Equals (resourceId)) {
					exists = true;
					break;
				}
			}
			return exists;
		}
		
		/// <summary>
		/// Check bounds to ensure UI isn't too deep.
		/// </summary>
		/// <param name="controller">Controller to check if UI depth is okay</param>
		private float CalcUIDepth(UIController controller) {
			float depth = UIStateManagerContext.Instance.CalcDepth (controller.gameObject);
			if (depth > _uiStack.MaxZPerUI) {
				UIStateManagerContext.Instance.Log (SMLogLevel.WARN, string.Format ("UIStateManager::CheckUIBounds(): The UI depth for {0} exceeds the bounds limit ({1} vs the limit {2}). Please fix this or you may have layering issues with other UI", controller.gameObject.name, depth, _uiStack.MaxZPerUI));
				// Depth is clamped into the range from MinZPerUI to MaxZPerUI, so a panel does not
				// cover the z slot of the next panel.
				depth = _uiStack.MaxZPerUI; // prevent crash
			} else if (depth < _uiStack.MinZPerUI) {
				depth = _uiStack.MinZPerUI; // prevent crash
			}
			return depth;
		}

		/// <summary>
		/// Gets a unique number for each push in the internal queuing system
		/// 
		/// This allows the internal system to correctly sort things in a first-come first-served
		/// manner when all else is equal.
		/// </summary>
		/// <returns>The next queue push count.</returns>
		private int GetNextQueuePushCount() {
			// Post-increment returns the current value and then bumps it. The first call returns 1
			// and the next returns 2.
			return _queuePushCount++;
		}

		/// <summary>
		/// Determines whether this instance can show notification.
		/// </summary>
		/// <returns><c>true</c> if this instance can show notification; otherwise, <c>false</c>.</returns>
		private bool CanShowNotification() {
			// A notification may show only when none is current, no exclusive panel or dialog is
			// stacked, and no show or hide is in progress.
			return _currentNotification == null && !_uiStack.AreAnyExclusivePanelsOrDialogsOnStack () && string.IsNullOrEmpty (CurrentlyShowingOrHidingResourceId);
		}

		/// <summary>
		/// Gets the parent using the parent hierarchy logic and user provided data.
		/// </summary>
		/// <returns>The parent.</returns>
		/// <param name="resourceId">Resource identifier.</param>
		/// <param name="overrideData">Override data.</param>
		private GameObject GetParent(string resourceId, ControllerData overrideData) {
			// The resourceId must already be in CacheDict, or the indexer throws
			// KeyNotFoundException.
			return GetParent (_uiCache.CacheDict [resourceId]._controller, overrideData);
		}

		/// <summary>
		/// Gets the parent using the parent hierarchy logic and user provided data.
		/// </summary>
		/// <returns>The parent.</returns>
		/// <param name="controller">Controller.</param>
		/// <param name="overrideData">Override data.</param>
		private GameObject GetParent(UIController controller, ControllerData overrideData) {
			// Parent comes from overrideData.Parent if set, otherwise the anchor's object,
			// otherwise null. AttachToScene then falls back to the anchor transform.
			return (overrideData != null && overrideData.Parent != null) ? overrideData.Parent : (_anchors.Get (controller.Anchor) != null ? _anchors.Get (controller.Anchor).gameObject : null);
		}
		
		/// <summary>
		/// Resets the Quick Click flag to allow a new UI to be clicked.
		/// </summary>
		private IEnumerator RemoveSpamBlockerId(string resourceId) {
			// This is the one-second throttle window for repeated opens of the same resourceId.
			yield return new WaitForSeconds (1.0f);
			_spamResourceIdList.Remove (resourceId);
		}

		/// <summary>
		/// This method exists for code save and I guess used depenedencies...
		/// 
		/// Internal core instantiation handler.
		/// </summary>
		/// <returns>The object that was created or otherwise, updated in some way.</returns>
		/// <param name="resourceId">Resource id.</param>
		/// <param name="args">Args.</param>
		private GameObject InstantiateHelper(string resourceId, ControllerData overrideData, params object[] args) {
			UIController controller = null;
			bool tempCopy = false;
			bool isNotification = false;

			if (overrideData != null) {
				isNotification = StateManagerUtils.IsNotification (overrideData.TypeOfUI);
			} else {
				isNotification = IsNotification(resourceId);
			}

			// The same resourceId asked for again within a second is refused and null is returned.
			// A notification that cannot show right now is still queued, so it is not lost to the
			// throttle.
			if (_spamResourceIdList.Contains (resourceId)) {
				UIStateManagerContext.Instance.Log (SMLogLevel.DEBUG, string.Format ("UIStateManager::InstantiateHelper(): {0} was already created within the last second STOPPING SPAM CREATIONS.", resourceId));
				if (isNotification) {
					if (!CanShowNotification () || IsShowing (resourceId)) {
						// This indexer also needs resourceId cached. It only runs after an earlier
						// request has added it within the last second.
						UIPopupPriority priority = _uiCache.CacheDict [resourceId]._controller.Priority;

						// The caller's override data is copied, so later changes to the caller's
						// object do not change the queued entry.
						ControllerData data = (overrideData != null) ? new ControllerData (overrideData) : new ControllerData();
						data.Parent = GetParent (resourceId, overrideData);
						data.Priority = priority;
						data.Arguments = args;

						NotificationData notifyData = new NotificationData (resourceId, data, GetNextQueuePushCount ());
						_notificationQueue.Push (notifyData);
					}
				}
				return null;
			}
			// The id is blocked for one second. RemoveSpamBlockerId runs on the cache object's
			// coroutine runner, so SetupSceneHolder must have run first.
			_spamResourceIdList.Add (resourceId);
			StartCoroutine(RemoveSpamBlockerId (resourceId));
			
			
			// Requested UI is already in use so you should kick the requestor out and give them a spinner
			if (_uiCache.CacheDict.ContainsKey (resourceId)) {
				// The Cache has been cleared out by someone
				if (!_uiCache.CacheDict [resourceId]._attachedToCache && !isNotification) {
					tempCopy = true;
					UIStateManagerContext.Instance.Log (SMLogLevel.WARN, string.Format ("UIStateManager::InstantiateHelper(): Application has requested {0} when its already in use.  Making temporary copy.", resourceId));
				}
			}

			bool inhibitSpinner = false;
			// A new object is built only for a temporary copy or for a resourceId never cached
			// before. Otherwise the cached instance is detached and reused below.
			if (tempCopy || !_uiCache.CacheDict.ContainsKey (resourceId)) {
				// The spinner event fires here only for a non-notification while a notification
				// cannot show. inhibitSpinner then stops it firing a second time below.
				if (!isNotification && !CanShowNotification()) {
					UIStateManagerEvents.TriggerOnSpinnerShown ();
					inhibitSpinner = true;
				}

				GameObject game = StateManagerUtils.GameObjectInstantiate(resourceId);
				if (game == null) {
					return null;
				}

				controller = game.GetComponent<UIController>();
				
				if (controller == null) {
					UIStateManagerContext.Instance.Log (SMLogLevel.WARN, string.Format ("UIStateManager::InstantiateHelper(): {0} does not have a UIController component so will add a default one now.  You SHOULD restart and add one yourself and setup UI states.", resourceId));
					controller = game.AddComponent<UIController>();
				}
				controller.ResourceId = resourceId;
				controller.Parent = GetParent(controller, overrideData);
				controller.TemporaryCopy = tempCopy;

				// Please note this is after we destroy the copy so we ensure the parent is NOT right 
				if (!tempCopy) {
					_uiCache.Add (resourceId, controller, overrideData != null && overrideData.Parent != null);
					_uiCache.Attach(resourceId);
				} else {
					StateManagerUtils.SetGOCacheState(controller.gameObject, UICacheManager.Mode, false);
				}
			}

			// Notification Pre-check... push and get out now before anything gets messed up
			if (isNotification) {
				if (!CanShowNotification () || IsShowing (resourceId)) {
					UIPopupPriority priority = _uiCache.CacheDict [resourceId]._controller.Priority;

					ControllerData data = (overrideData != null) ? new ControllerData (overrideData) : new ControllerData();
					data.Parent = GetParent (resourceId, overrideData);
					data.Priority = priority;
					data.Arguments = args;

					NotificationData notifyData = new NotificationData (resourceId, data, GetNextQueuePushCount ());
					_notificationQueue.Push (notifyData);
					return null;
				}
			}

			if (!tempCopy) {
				// Detach returns null when the cached instance is already out, so a second
				// non-copy request for a panel in use fails here.
				controller = _uiCache.Detach (resourceId);
				if (controller == null) {
					UIStateManagerContext.Instance.Log (SMLogLevel.WARN, string.Format ("UIStateManager::InstantiateHelper(): {0} currently in use.", resourceId));
					return null;
				}
			}

			if (isNotification) {
				_currentNotification = controller;
			}
			
			if (!inhibitSpinner) {
				UIStateManagerEvents.TriggerOnSpinnerShown ();
			}
			// Override data is applied before the parent is resolved, because the parent may come
			// from overrideData and otherwise falls back to the controller's anchor.
			controller.OverridePrefabSettings (overrideData);
			controller.Parent = GetParent(controller, overrideData);
			controller.InitUIFromCache (args);
			return controller.gameObject;
		}

		/// <summary>
		/// Determines whether this instance is notification the specified resourceId.
		/// </summary>
		/// <returns><c>true</c> if this instance is notification the specified resourceId; otherwise, <c>false</c>.</returns>
		/// <param name="resourceId">Resource identifier.</param>
		private bool IsNotification(string resourceId) {
			if (!_uiCache.CacheDict.ContainsKey (resourceId)) {
				return false;
			}
			return StateManagerUtils.IsNotification (_uiCache.CacheDict [resourceId]._controller.TypeOfUI);
		}

		/// <summary>
		/// Determines whether this instance is notification the specified controller.
		/// </summary>
		/// <returns><c>true</c> if this instance is notification the specified controller; otherwise, <c>false</c>.</returns>
		/// <param name="controller">Controller.</param>
		private bool IsNotification(UIController controller) {
			return StateManagerUtils.IsNotification (controller.TypeOfUI);
		}

		/// <summary>
		/// Attachs the GameObject parent of the given Controller to the scene and sets the depth
		/// of all childrent elements as well.  Note this should be called after the UIController's
		/// InitUIFromCache event instead of after ShowUI
		/// 
		/// Note: It also ensures that all the kidz weren't made too deep
		/// </summary>
		/// <param name="controller">Controller HolderObject</param>
		/// <param name="z">Depth of the objects</param>
		private void AttachToScene(UIController controller, float z, GameObject parent = null) {
			GameObject go = controller.gameObject;
			Vector3 position = go.transform.localPosition;
			if (parent != null) {
				go.transform.parent = parent.transform;
			} else {
				go.transform.parent = _anchors.Get (controller.Anchor);
			}

			// Double check Depths
			foreach (Transform child in controller.gameObject.transform) {
				Vector3 childPosition = child.localPosition;
				// Child z is clamped to the range from -MaxZPerUI to 0. Positive z would sit
				// behind the panel's slot and lower values would reach into the slot in front.
				if (childPosition.z > 0) {
					UIStateManagerContext.Instance.Log (SMLogLevel.WARN, string.Format ("UIStateManager::AttachToScene(): {0} from Resource {1} is located behind bounds.  Setting Z to 0!", child.gameObject.name, controller.ResourceId));
					child.localPosition = new Vector3 (child.localPosition.x, child.localPosition.y, 0.0f);
				} else {
					childPosition = child.localPosition;
					if (childPosition.z < -StateManagerUtils.MaxZPerUI) {
						UIStateManagerContext.Instance.Log (SMLogLevel.WARN, string.Format ("UIStateManager::AttachToScene(): {0} from Resource {1} is located in front of bounds.  Setting Z to {2}!", child.gameObject.name, controller.ResourceId, -StateManagerUtils.MaxZPerUI));
						child.localPosition = new Vector3 (child.localPosition.x, child.localPosition.y, -StateManagerUtils.MaxZPerUI);
					}
				}
			}
			// The position read before reparenting keeps its x and y; only z is replaced with the
			// stack depth.
			position.z = z;

			// Reset Transform
			StateManagerUtils.ResetTransform (go, position);
		}
	}
}
