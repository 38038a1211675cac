/*
 * Declares the contracts for a UI state manager and the parts it drives. IUIManaged is for
 * components that are set up from the cache with arguments, shown or hidden with a completion
 * callback, and handed back to the cache. IUICacheManager unloads cached UI by id, least recently
 * used first, or all at once, and its Mode chooses how cached objects are hidden. IUIStateManager
 * creates UI by resource id, answers stack and notification queue queries, and sets the HUD,
 * blockers, history states and Z range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.StateManager.Client;
using UnityEngine;

namespace Belvevik.StateManager.API
{
    /// <summary>
    /// ShowUI and HideUI take this callback; StateManagerUtils.MaxShowHideTimeout (0.35) is the
    /// stated fail-safe for these animations.
    /// </summary>
    public delegate void OnAnimationCompleted(MonoBehaviour component);

    /// <summary>
    /// StateManagerUtils.SetGOCacheState acts on this: MoveOffscreen keeps the object active and
    /// sets its local position to (-4000, 4000, 0), while Deactivate calls SetActive(false).
    /// </summary>
    public enum CacheMode
    {
        Deactivate = 0,
        MoveOffscreen
    }

    public interface IUICacheManager
    {
        CacheMode Mode { get; set; }
        void Unload(String resourceId);
        void UnloadLRU();
        void UnloadAll();
    }

    public interface IUIManaged
    {
        void InitUIFromCache(params object[] args);
        void ShowUI(OnAnimationCompleted callback);
        void HideUI(OnAnimationCompleted callback);
        void ReturnUIToCache();
    }

    public interface IUIStateManager
    {
		Dictionary<string, Component> SceneComponents { get; }
        IUICacheManager UICacheManager { get; }
        bool BackButtonEnabled { get; set; }
        bool BGVisualDebug { set; }
        Sprite BGVisualAsset { set; }

        void SetupSceneCache(Transform parent = null);
        void ClearCache();
        int GetUIOverlayCount();

		bool IsInStack(UIController controller);
		GameObject GetFromStack(string resourceId);
		bool IsOnTop(UIController contObject);

        /// <summary>
        /// args comes both as params object[] and as List&lt;object&gt;, so a List argument picks
        /// the List overload and is not wrapped as one params element.
        /// </summary>
        GameObject InstantiateUI(String resourceId, ControllerData data, params object[] args);
        GameObject InstantiateUI(String resourceId, ControllerData data, List<object> args);
        GameObject InstantiateUI(String resourceId, params object[] args);
        GameObject InstantiateUI(String resourceId, List<object> args);

        void ReturnUIToCache(GameObject go);

        void ShowUI(GameObject go);
        void HideUI(GameObject go);

        bool IsShowingNotification(String notificationUID);
        bool IsQueuedNotification(String notificationUID);
        void UpdateQueuedNotification(List<String> notificationUIDList, ControllerData data, params object[] args);

        ControllerData GetDefaultControllerData(String resourceId);

        void SetHudActive(bool active);
        bool IsHudActive();

        void HideTopmostOnBgClick();

        bool IsShowing(string resourceId);
        string GetPanelIdOnTop();
        List<string> GetStackPanelIds();

		void SetHudBlockerInUse(bool inUse);
		void SetHudScreenBlockers(int hudXPos, int hudWidth, int hudHeight, float activeScreenWidth, float activeScreenHeight, bool inUse);
		void SetFullScreenBlockers(float activeScreenWidth, float activeScreenHeight);

		HistoryState PopTopmostScreenState();
		void PushTopmostScreenState(HistoryState state);
		HistoryState PeekTopmostScreenState();

		int GetPopupQueueCount();
        /// <summary>
        /// In StateManagerUtils' scheme a larger Z is further back: BackMostZPos is 500 and
        /// FrontMostZPos is 200.
        /// </summary>
        void SetMinMaxZ(float backZ, float frontZ);

		bool IsAnyDialogOnTop();

		/// <summary>
		/// It returns an IEnumerator, so it only runs as it is iterated, for example as a Unity
		/// coroutine.
		/// </summary>
		IEnumerator CloseAllOpenUI();
    }

}
