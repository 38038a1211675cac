/*
 * Keeps loaded UI controllers in a dictionary keyed by resource ID and parents their GameObjects
 * under this component while they are idle. Detach hands a controller out: it is unparented,
 * marked in use and timestamped. Attach takes it back, restores its snapshot config and local
 * transform, and marks it idle again. Unload destroys an idle entry at once, but queues an in-use
 * one in _unloadList until its next Attach. UnloadLRU picks the attached entry with the oldest use
 * time, and UnloadAll destroys every entry. Awake must run before any other member, since it
 * creates both collections and sets the default Mode.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Exceptions;
using Belvevik.StateManager.Utils;

namespace Belvevik.StateManager.Manager
{
	public class UICache : MonoBehaviour, IUICacheManager
	{
		public static readonly string CACHE_GO_NAME = "UICache";

		public Dictionary<string, UICacheObject> CacheDict { get; protected set; }

		/// <summary>
		/// Controllers whose Unload was requested while detached. UnloadHelper removes them and
		/// UnloadAll clears the list.
		/// </summary>
		private List<UIController> _unloadList;

		void Awake()
		{
			CacheDict = new Dictionary<string, UICacheObject>();
			_unloadList = new List<UIController>();
			Mode = CacheMode.Deactivate;
		}

		/// <summary>
		/// Returns null for an absent ID without logging. Get is the variant that logs an error.
		/// </summary>
		private UICacheObject Find(string resourceId)
		{
			UICacheObject cacheObj;
			CacheDict.TryGetValue(resourceId, out cacheObj);
			return cacheObj;
		}

		public UICacheObject Get(string resourceId)
		{
			UICacheObject cacheObj = Find(resourceId);

			if (cacheObj == null)
			{
				UIStateManagerContext.Instance.Log(SMLogLevel.ERROR, $"UICache::Get(): Failed to find any resource with ID {resourceId} in the cache");
				return null;
			}

			return cacheObj;
		}

		/// <summary>
		/// A duplicate ID throws instead of replacing the entry. A new entry starts detached, so it
		/// counts as in use until its first Attach.
		/// </summary>
		public void Add(string resourceId, UIController controller, bool hasCustomParent)
		{
			// Bail out if we already have an entry for this resource
			if (CacheDict.ContainsKey(resourceId))
				throw new UIAssetLoadException($"UICache:Add(): Trying to add resource {resourceId} which already has a UICache entry");

			UICacheObject newObject = new UICacheObject(resourceId, controller, hasCustomParent);

			UIStateManagerContext.Instance.Log(SMLogLevel.INFO, $"UICache::Add(): Adding {newObject._resourceId} to the UICache");

			CacheDict[resourceId] = newObject;
		}

		/// <summary>
		/// True only if the cached controller's instance ID matches. A different object cached
		/// under the same ID gives false, and a missing ID also logs an error through Get.
		/// </summary>
		public bool Has(string resourceId, int instanceId)
		{
			UICacheObject cacheObj = Get(resourceId);

			if (cacheObj == null)
				return false;

			return cacheObj._controller.GetInstanceID() == instanceId;
		}

		/// <summary>
		/// Linear scan for the smallest _lastUsedTime among attached entries; detached entries are
		/// never chosen. Example: attached entries last used at 4s and 9s yield the 4s one. Because
		/// the comparison is strict, a tie keeps the entry met first. Returns null when nothing is
		/// attached.
		/// </summary>
		UICacheObject GetFirstAttachedLRU()
		{
			if (CacheDict.Count == 0)
				return null;

			UICacheObject retVal = null;

			foreach (var cacheObj in CacheDict)
			{
				// skip deactivated cache elements
				if (!cacheObj.Value._attachedToCache)
					continue;

				if (retVal == null || cacheObj.Value < retVal)
				{
					retVal = cacheObj.Value;
				}
			}

			return retVal;
		}

		/// <summary>
		/// When every entry is detached, this only logs a warning. Otherwise the chosen entry is
		/// attached, so Unload destroys it at once rather than deferring it.
		/// </summary>
		public void UnloadLRU()
		{
			if (CacheDict.Count == 0)
				return;

			UICacheObject lastUsedUI = GetFirstAttachedLRU();
			if (lastUsedUI == null)
			{
				UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
					$"UICache::UnloadLRU(): Cannot unload LRU element as all elements are currently in use.");
				return;
			}

			Unload(lastUsedUI._controller.ResourceId);
		}

		/// <summary>
		/// Detached entries are destroyed too, after a warning. Clearing _unloadList drops any
		/// deferred unloads still pending.
		/// </summary>
		public void UnloadAll()
		{
			foreach (var cacheObj in CacheDict)
			{
				if (!cacheObj.Value._attachedToCache)
					UIStateManagerContext.Instance.Log(SMLogLevel.WARN,
						$"UICache::UnloadAll(): Unloading UI cache element {cacheObj.Value._resourceId} that is currently in use.  All elements should be attached back to the UICache before caling UnloadAll.");

				if (cacheObj.Value._controller != null)
				{
					StateManagerUtils.GameObjectDestroy(cacheObj.Value._controller.gameObject);
					cacheObj.Value._controller = null;
				}
			}

			CacheDict.Clear();
			_unloadList.Clear();
		}

		/// <summary>
		/// Removes the controller from both _unloadList and CacheDict, keyed by its ResourceId,
		/// before destroying its GameObject. A null controller is ignored.
		/// </summary>
		private void UnloadHelper(UIController controller)
		{
			if (controller != null)
			{
				// Remove if we had any delayed unload
				_unloadList.Remove(controller);

				// Unload from the cache
				CacheDict.Remove(controller.ResourceId);

				// Unload from memory
                UIStateManagerContext.Instance.Log(SMLogLevel.INFO, $"UICache::UnloadHelper(): Unloading {controller.ResourceId} from the UICache.");
				StateManagerUtils.GameObjectDestroy(controller.gameObject);
			}
		}

		/// <summary>
		/// An unknown ID only logs. A detached entry is queued once, with repeat requests skipped,
		/// and is destroyed at its next Attach. An attached entry is destroyed immediately.
		/// </summary>
		public void Unload(string resourceId)
		{
			if (!CacheDict.ContainsKey(resourceId))
			{
				UIStateManagerContext.Instance.Log(SMLogLevel.INFO, $"UICache::Unload(): UI cache has no record of {resourceId}.");
				return;
			}

			// if the resource is still in use (has been detached) we have to delay unloading until we receive the hidden callback
			if (CacheDict[resourceId].InUse)
			{
				if (!_unloadList.Contains(CacheDict[resourceId]._controller))
				{
					_unloadList.Add(CacheDict[resourceId]._controller);
					UIStateManagerContext.Instance.Log(SMLogLevel.INFO,
						$"UICache::Unload(): Delaying unload of UI {resourceId} until it has been hidden.");
				}
				return;
			}

			// If we make it past the deferred unloader things, just go ahead and pop it
            UnloadHelper(CacheDict[resourceId]._controller);
		}

		/// <summary>
		/// Throws if the ID is unknown. Local position, rotation and scale are read before
		/// reparenting and written back afterwards. Without this, the object would take the local
		/// values Unity computes to keep its world pose under the new parent.
		/// </summary>
		public void Attach(string resourceId)
		{
			UICacheObject cacheObj = Get(resourceId);

			if(cacheObj == null)
				throw new System.InvalidOperationException($"UICache:Attach(): Cannot attach resource {resourceId} to the cache as we have no record of it!");

			UIStateManagerContext.Instance.Log(SMLogLevel.INFO, $"UICache::Attach(): Attaching {cacheObj._resourceId} back to the UICache");

			// Save local position information
			Vector3 localPosition = cacheObj._controller.gameObject.transform.localPosition;
			Quaternion localRotation = cacheObj._controller.gameObject.transform.localRotation;
			Vector3 localScale = cacheObj._controller.gameObject.transform.localScale;

			// Reattach the gameobject
			cacheObj._controller.gameObject.transform.parent = gameObject.transform;

			// Restore local position back to initial
			cacheObj._controller.gameObject.transform.localPosition = localPosition;
			cacheObj._controller.gameObject.transform.localRotation = localRotation;
			cacheObj._controller.gameObject.transform.localScale = localScale;

			// Cache state is applied only to objects that are still active. An inactive object is
			// left as it is.
			if (cacheObj._controller.gameObject.activeSelf)
			{
				StateManagerUtils.SetGOCacheState(cacheObj._controller.gameObject, Mode);
			}

			// Restore the prefab configuration values like priority and anchors
			cacheObj.RestorePrefabConfig();

			// Clear out the notification UID list
			cacheObj._controller.NotificationUIDList.Clear();

			// Mark that it is now attached
			cacheObj._attachedToCache = true;

			// A deferred unload fires here, so a controller queued while detached is destroyed
			// right after being reattached.
			int index = _unloadList.IndexOf(cacheObj._controller);
			if (index >= 0)
			{
				UnloadHelper(cacheObj._controller);
			}
		}

		/// <summary>
		/// Returns null for an unknown ID and also for an entry that is already detached, so one
		/// entry is handed out at most once at a time. Refreshing the timestamp ages the entry for
		/// UnloadLRU.
		/// </summary>
		public UIController Detach(string resourceId)
		{
			UICacheObject cacheObj = Get(resourceId);

			if (cacheObj == null)
			{
				return null;
			}

			if (!cacheObj._attachedToCache)
			{
				UIStateManagerContext.Instance.Log(SMLogLevel.ERROR, $"UICache::Detach(): Item {cacheObj._controller.ResourceId} is already in use.");
				return null;
			}

			UIStateManagerContext.Instance.Log(SMLogLevel.INFO, $"UICache::Detach(): Loading {cacheObj._resourceId} from the UICache");
			// Detach it from the parent
			cacheObj._controller.gameObject.transform.parent = null;

			cacheObj._attachedToCache = false;
			cacheObj.UpdateLastAccessedTime();

			return cacheObj._controller;
		}

		public CacheMode Mode { get; set; }

		/// <summary>
		/// One cache entry. _prefabConfig is a ControllerData snapshot taken at construction, and
		/// RestorePrefabConfig writes it back on each Attach.
		/// </summary>
		public class UICacheObject
		{
			public string _resourceId;
			public UIController _controller;
			public ControllerData _prefabConfig;
			public float _lastUsedTime;
			public bool _attachedToCache;
			public bool _hasCustomParent;

			public UICacheObject(string resourceId, UIController controller, bool hasCustomParent)
			{
				_resourceId = resourceId;
				_controller = controller;
				_attachedToCache = false;
				_hasCustomParent = hasCustomParent;

				// Snapshot all values that could have been changed after load in case we need to restore them
				_prefabConfig = new ControllerData(_controller);

				UpdateLastAccessedTime();
			}

			public void UpdateLastAccessedTime()
			{
				_lastUsedTime = Time.time;
			}

			public float SecondsSinceLastAccess
			{
				get { return Mathf.Abs(Time.time - _lastUsedTime); }
			}

			public bool InUse
			{
				get { return !_attachedToCache; }
			}

			public string AttachedStatus()
			{
				return _attachedToCache ? "ATTACHED" : "DETACHED";
			}

			public void RestorePrefabConfig()
			{
				_controller.Anchor = _prefabConfig.Anchor;
				_controller.Parent = _prefabConfig.Parent;
				_controller.Priority = _prefabConfig.Priority;
				_controller.AutoCacheAfterHide = _prefabConfig.AutoCacheAfterHide;
				_controller.TypeOfUI = _prefabConfig.TypeOfUI;
				_controller.HasBgCollider = _prefabConfig.HasBgCollider;
			}

			/// <summary>
			/// Compares only by last-use time, so the older entry is the lesser one.
			/// GetFirstAttachedLRU relies on this to find the least recently used entry.
			/// </summary>
			public static bool operator <(UICacheObject lhs, UICacheObject rhs)
			{
				return lhs._lastUsedTime < rhs._lastUsedTime;
			}

			public static bool operator >(UICacheObject lhs, UICacheObject rhs)
			{
				return lhs._lastUsedTime > rhs._lastUsedTime;
			}
		}
	}
}
