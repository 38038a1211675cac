using System.Collections;
using Belvevik.AssetBundleManager;
using Belvevik.Kotr.Services;
using AssetLoader = Belvevik.AssetBundleManager.AssetBundleManager;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.StateManager.Client.Events;
using Belvevik.StateManager.Collections;
using Belvevik.StateManager.Manager;
using UnityEngine;
using Xunit;

namespace Belvevik.Tests.StateManager
{
    // A blank placeholder screen: it reports its show and hide as done on the next frame.
    public class BlankUI : MonoBehaviour, IUIManaged
    {
        public void InitUIFromCache(params object[] args) { }
        public void ShowUI(OnAnimationCompleted callback) { StartCoroutine(Done(callback)); }
        public void HideUI(OnAnimationCompleted callback) { StartCoroutine(Done(callback)); }
        public void ReturnUIToCache() { }
        /// <summary>
        /// yield return null waits one frame, so the callback reaches the manager only after ShowUI
        /// or HideUI has returned.
        /// </summary>
        IEnumerator Done(OnAnimationCompleted callback) { yield return null; callback(this); }
    }

    // 006's UI state manager, driven as 007's UIStateManagerPlugin joins it, on the stand-in engine's frames.
    [Collection("Engine")]
    public class UIStateManagerTests
    {
        // A blank scene with the centre anchor, prefabs of blank screens, and the plugin's hooks on the shared manager.
        static UIStateManager Setup(params string[] prefabs)
        {
            // Reset first clears the objects and prefab registrations left by earlier tests in the
            // "Engine" collection, so every Setup starts from an empty scene.
            EngineLoop.Reset();
            foreach (string id in prefabs) EngineLoop.RegisterPrefab(id, go => Blank(go));
            new GameObject("anchor").tag = CachedSceneAnchors.CENTER_STR;
            var plugin = new UIStateManagerPlugin { AssetManager = new AssetLoader("", "{}", AssetBundleManagerOptions.IsEditor) };
            plugin.InitStateManagerAppHooks();
            var manager = (UIStateManager)UIStateManagerContext.Instance.UIStateManager();
            manager.SetupSceneCache(new GameObject("client").transform);
            return manager;
        }

        static UIController Shown(UIStateManager manager, string id, ControllerData data = null)
        {
            GameObject go = manager.InstantiateUI(id, data);
            manager.ShowUI(go);
            UIController controller = go.GetComponent<UIController>();
            // Being on top is not enough: ShowingOrHiding must also be cleared, and with BlankUI
            // that can happen no earlier than a frame after the show.
            Assert.True(EngineLoop.RunUntil(() => manager.IsOnTop(controller) && !controller.ShowingOrHiding, 10));
            return controller;
        }

        // The scripts a screen's prefab holds: its UI and the manager's controller.
        static UIController Blank(GameObject go)
        {
            go.AddComponent<BlankUI>();
            return go.AddComponent<UIController>();
        }

        [Fact]
        public void PluginLoadsAScreenThatShowsStacksHidesGoesBackThroughHistoryAndComesBackFromTheCache()
        {
            UIStateManager manager = Setup("Panel", "Popup");
            UIController panel = Shown(manager, "Panel");
            Assert.NotNull(panel.GetComponent<BlankUI>());
            UIController popup = Shown(manager, "Popup");
            // The ids are listed newest first, so Popup, shown after Panel, comes before it.
            Assert.Equal(new[] { "Popup", "Panel" }, manager.GetStackPanelIds());

            manager.HideUI(popup.gameObject);
            Assert.True(EngineLoop.RunUntil(() => manager.IsOnTop(panel) && !manager.IsShowing("Popup"), 10));
            // The hidden popup's object is kept but made inactive, not destroyed.
            Assert.False(popup.gameObject.activeSelf);

            // These history states go to the screen now on top, Panel, and pop in reverse order: 2
            // first, then 1.
            manager.PushTopmostScreenState(new HistoryState(1));
            manager.PushTopmostScreenState(new HistoryState(2));
            Assert.Equal(2, manager.PopTopmostScreenState().id);
            Assert.True(manager.IsShowing("Panel"));
            Assert.Equal(1, manager.PopTopmostScreenState().id);
            Assert.True(EngineLoop.RunUntil(() => manager.GetUIOverlayCount() == 0, 10));

            // More than a second of game time passes before Panel is asked for again, since
            // MapGame notes that the same screen asked for within a second is refused; the same
            // object coming back shows it was taken from the cache.
            float asked = Time.time;
            EngineLoop.RunUntil(() => Time.time > asked + 1.1f, 10);
            Assert.Same(panel.gameObject, manager.InstantiateUI("Panel"));
        }

        [Fact]
        public void ExclusivePanelDropsPendingShowsAndHidesTheStackBeforeItShows()
        {
            UIStateManager manager = Setup("ExA", "ExB", "ExC");
            Shown(manager, "ExA");
            // No frames run here, so ExB's show is still pending when ExC arrives.
            manager.ShowUI(manager.InstantiateUI("ExB"));

            // Showing ExC as an exclusive panel drops ExB's pending show and hides ExA, so ExC is
            // left alone on the stack and ExB's cache entry is not in use.
            Shown(manager, "ExC", new ControllerData { TypeOfUI = UITypes.EXCLUSIVE_PANEL });

            Assert.Equal(new[] { "ExC" }, manager.GetStackPanelIds());
            Assert.False(((UICache)manager.UICacheManager).CacheDict["ExB"].InUse);
        }

        // A scene load (SetupSceneCache) ends a show that had not finished: the next scene's screens still show.
        [Fact]
        public void AShowCutShortByASceneLoadDoesNotHoldBackTheNextScenesScreens()
        {
            UIStateManager manager = Setup("Sliding", "Terms");
            GameObject sliding = manager.InstantiateUI("Sliding");
            manager.ShowUI(sliding);
            // One pass over the show/hide list starts Sliding's show, and destroying Sliding
            // before BlankUI's callback leaves that show unfinished; Terms must still reach the
            // top after the new scene cache is set up.
            manager.ProcessShowHideList();
            Object.DestroyImmediate(sliding);
            manager.SetupSceneCache(new GameObject("next").transform);

            Shown(manager, "Terms");
        }

        [Fact]
        public void EqualPriorityNotificationsComeOutFirstComeFirstServed()
        {
            var queue = new PriorityQueue<NotificationData>(new NotificationDataPriorityComparer());
            // The third argument is the push number (1, 2, 3), and the expected pop order n1, n2,
            // n3 is the order of the pushes.
            for (int push = 1; push <= 3; push++) queue.Push(new NotificationData("n" + push, new ControllerData(), push));

            Assert.Equal(new[] { "n1", "n2", "n3" }, new[] { queue.Pop().ResourceId, queue.Pop().ResourceId, queue.Pop().ResourceId });
        }

        [Fact]
        public void CacheLendsAScreenOnceDefersItsUnloadAndUnloadsTheLeastRecentlyShownFirst()
        {
            EngineLoop.Reset();
            UICache cache = new GameObject("cache").AddComponent<UICache>();
            foreach (string id in new[] { "A", "B", "C" }) { cache.Add(id, Blank(new GameObject(id)), false); cache.Attach(id); }

            // Detach lends a screen out only once: while A is lent, a second Detach gets null.
            Assert.NotNull(cache.Detach("A"));
            Assert.Null(cache.Detach("A"));
            // Unloading A while it is lent is deferred: A stays in CacheDict until Attach returns
            // it, and only then is it removed.
            cache.Unload("A");
            Assert.True(cache.CacheDict.ContainsKey("A"));
            cache.Attach("A");
            Assert.False(cache.CacheDict.ContainsKey("A"));

            // B is lent and returned one frame after C was attached, so C is the least recently
            // shown; UnloadLRU removes C and, with A already gone, leaves only B.
            EngineLoop.Frame();
            cache.Detach("B");
            cache.Attach("B");
            cache.UnloadLRU();
            Assert.Equal(new[] { "B" }, cache.CacheDict.Keys);
        }

        [Fact]
        public void HistoryBelongsToTheTopPanelAndBackOnADialogAsksToCloseTheApp()
        {
            var manager = new UIStateManager(500f, 200f, 10f, 100f, 600f);
            UIController panel = Blank(new GameObject("panel")), dialog = Blank(new GameObject("dialog"));
            dialog.TypeOfUI = UITypes.DIALOG;
            int closeAsks = 0;
            // The handler counts the requests to close the app, and it is removed right after the
            // pop so that it counts nothing in later tests.
            UIStateManagerEvents.OnScreenHistoryCloseApp ask = () => closeAsks++;
            UIStateManagerEvents.OnScreenHistoryCloseAppDelegate += ask;

            manager.Push(panel);
            manager.PushTopmostScreenState(new HistoryState(7));
            // Each history state goes to whichever screen is on top at the time: 7 to the panel, 8
            // to the dialog.
            manager.Push(dialog);
            manager.PushTopmostScreenState(new HistoryState(8));
            // Going back on a dialog gives an invalid state and raises the close-app event once;
            // the dialog's history is emptied while the panel keeps 7.
            HistoryState back = manager.PopTopmostScreenState();
            UIStateManagerEvents.OnScreenHistoryCloseAppDelegate -= ask;

            Assert.False(back.IsValid());
            Assert.Equal(1, closeAsks);
            Assert.Empty(dialog.ScreenHistoryStates);
            Assert.Equal(new[] { 7 }, System.Linq.Enumerable.Select(panel.ScreenHistoryStates, s => s.id));
        }

        // A screen's part set to be hidden in debug builds shows in a release build (the shipped game config's).
        [Fact]
        public void APartHiddenInDebugBuildsShowsInARelease()
        {
            // The context is started before the script runs, and EndContext sits in finally so
            // that it runs even when an assertion fails.
            Belvevik.Tests.Behaviour.Plumbing.StartContext("http://127.0.0.1:9");
            try
            {
                var part = new GameObject("release only");
                // The object stays inactive while the private _disableInDebug flag is set through
                // reflection, so the flag is already in place when SetActive(true) activates the
                // script.
                part.SetActive(false);
                var script = part.AddComponent<DisableGameObjectBasedOnState>();
                typeof(DisableGameObjectBasedOnState).GetField("_disableInDebug", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(script, true);
                part.SetActive(true);
                Assert.True(part.activeSelf);
            }
            finally { Belvevik.Tests.Behaviour.Plumbing.EndContext(); }
        }
    }
}
