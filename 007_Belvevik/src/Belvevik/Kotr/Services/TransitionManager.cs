/*
 * Runs the client's scene transitions. These are full loads, either synchronous or in coroutines;
 * additive overlay scenes such as crafting, entered and left behind a fading spinner; and an
 * in-place switch between world map and settlement that never reloads. The scene name and
 * arguments live in instance fields mirrored by the static CurrentScene, and the static cooldown
 * timestamps gate repeated additive transitions. Loads announce themselves through App's
 * pre-change and loaded events and through the Events TransitionManager's additive and
 * scene-change events. Coroutines run on ClientSingleton, and the camera holder must be set before
 * any additive load or exit.
 */
using Belvevik.Kotr.Events;
using Belvevik.Lumberjack;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Belvevik.Kotr.Services
{
    public class TransitionManager
    {
        /// <summary>
        /// Invoked with the loaded scene name after an additive load finishes, while the spinner is
        /// still showing.
        /// </summary>
        public delegate void AdditiveAsyncCallback(string sceneName);

        /// <summary>
        /// Scene that was current when the last accepted transition started; ExitAdditiveScene
        /// returns to it.
        /// </summary>
        private string _originSceneName = string.Empty;

        /// <summary>
        /// Seconds that must pass after _lastTransitionTime before another additive load, exit or
        /// crafting open is accepted. Example: with the last transition at 5.0, a request at 5.6 is
        /// refused because 5.6 &lt;= 6.0, while one at 6.2 passes.
        /// </summary>
        public static float _cooldown = 1f;
        /// <summary>
        /// Starts at -10 so the first transition is never inside the cooldown: with a cooldown of
        /// 1, any Time.time above -9 passes.
        /// </summary>
        public static float _lastTransitionTime = -10f;

        /// <summary>
        /// Static mirror of _currentScene for code without an instance; it is set wherever
        /// _currentScene is.
        /// </summary>
        public static string CurrentScene = string.Empty;

        private string _currentScene;
        private Dictionary<string, object> _sceneArgs;
        private TransitionCameraHolder _cameraHolder;

        /// <summary>
        /// Counts requests for the dynamicloading scene.
        /// </summary>
        public static int LoadSceneCount;

        public string PreviousSceneName
        {
            get
            {
                return _originSceneName;
            }
        }

        /// <summary>
        /// Removing before adding keeps at most one subscription of this instance's handler.
        /// </summary>
        public TransitionManager()
        {
            Belvevik.Kotr.Events.Crafting.OnOpenCraftingScreen -= HandleOpenCraftingEvent;
            Belvevik.Kotr.Events.Crafting.OnOpenCraftingScreen += HandleOpenCraftingEvent;
        }

        ~TransitionManager()
        {
            Belvevik.Kotr.Events.Crafting.OnOpenCraftingScreen -= HandleOpenCraftingEvent;
        }

        /// <summary>
        /// Can read worldmap even while the loaded engine scene is settlement, since both names map
        /// to one scene.
        /// </summary>
        public string GetCurrentSceneName()
        {
            return _currentScene;
        }

        public void LoadScene(string sceneName, bool async = true)
        {
            LoadSceneWithArgs(sceneName, false, null, async);
        }

        /// <summary>
        /// Replaces the arguments read by GetSceneArg without loading anything.
        /// </summary>
        public void ForceSetSceneArgs(Dictionary<string,object> args)
        {
            _sceneArgs = args;
        }

        public void ClearSceneArgs()
        {
            _sceneArgs = null;
        }

        public void SetCameraHolder(TransitionCameraHolder spp)
        {
            _cameraHolder = spp;
        }

        /// <summary>
        /// The world map reloads through LoadSceneWithArgs with forceReload, so it bypasses the
        /// same-scene and in-place switch checks and carries the show-home command. Any other scene
        /// is reloaded synchronously by build index. Unused assets are then released and a
        /// collection is forced.
        /// </summary>
        public void ReloadCurrentScene()
        {
            if("worldmap".Equals(_currentScene))
            {
                Dictionary<string,object> sceneArgs = new Dictionary<string, object>();
                sceneArgs["command"] = WorldMapManager.SHOW_HOME_CMD;
                ClientSingleton.Instance.TransitionManager.LoadSceneWithArgs("worldmap",true,sceneArgs,true);
            }else{
                Application.LoadLevel(Application.loadedLevel);
            }
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// One-shot OnSceneChangeHandled handler: it records the name and unsubscribes itself, so
        /// it serves only one in-place switch.
        /// </summary>
        void DummySceneSwitchHandled(string sceneName)
        {
            _currentScene = sceneName;
            CurrentScene = sceneName;
            Belvevik.Kotr.Events.TransitionManager.OnSceneChangeHandled -= DummySceneSwitchHandled;
        }

        /// <summary>
        /// Sets both scene names directly; the unsubscribe inside has no effect when the handler is
        /// not attached.
        /// </summary>
        void ForceSceneName(string sceneName)
        {
            DummySceneSwitchHandled(sceneName);
        }

        /// <summary>
        /// Blocks a second exit coroutine from starting; it is cleared at the end of
        /// ExitAdditiveSceneImpl.
        /// </summary>
        private bool _exitInProgress = false;
        /// <summary>
        /// Starts the exit coroutine unless one is already running or the cooldown has not elapsed.
        /// skipCheck bypasses only the cooldown, and a refused call does nothing and reports
        /// nothing.
        /// </summary>
        public void ExitAdditiveScene(bool skipCheck = false, Dictionary<string,object> args = null)
        {
            if (_exitInProgress)
            {
                return;
            }

            if (Time.time > _lastTransitionTime + _cooldown || skipCheck)
            {
                _exitInProgress = true;
                ClientSingleton.Instance.StartCoroutine(ExitAdditiveSceneImpl(args));
            }
        }

        /// <summary>
        /// The names switch back to the origin scene before the fade, so IsCurrentSceneAdditive
        /// already reads false. Behind the spinner, the method fires the unloading event, restarts
        /// the cooldown, re-enables the default cameras and destroys the additive scene's objects
        /// by tag.
        /// </summary>
        private IEnumerator ExitAdditiveSceneImpl(Dictionary<string,object> args)
        {
            string sceneName = _currentScene;
            ClientSingleton.Instance.TransitionManager.ForceSceneName(_originSceneName);
            yield return ClientSingleton.Instance.StartCoroutine(FadeInLoadingSpinner());
            Belvevik.Kotr.Events.TransitionManager.TriggerSceneAdditiveUnloading(sceneName);
            _lastTransitionTime = Time.time;
            // Requires SetCameraHolder to have been called.
            _cameraHolder.DefaultCamerasActive(true);
            GameObject[] progressLevelScene = GameObject.FindGameObjectsWithTag("ProgressLevelScene");
            foreach (GameObject go in progressLevelScene)
            {
                NGUITools.DestroyImmediate(go);
            }
            GameObject[] craftingScene = GameObject.FindGameObjectsWithTag("CraftingScene");
            foreach (GameObject go in craftingScene)
            {
                NGUITools.DestroyImmediate(go);
            }
            yield return ClientSingleton.Instance.StartCoroutine(FadeOutLoadingSpinner());

            // args must hold a string under panel_to_open and a value under panel_arg; the panel
            // opens after the fade-out.
            if (null != args)
            {
                GameObject window = ClientSingleton.Instance.UIStateManager.InstantiateUI((string)args["panel_to_open"], args["panel_arg"]);
                ClientSingleton.Instance.UIStateManager.ShowUI(window);
            }

            _exitInProgress = false;
        }

        /// <summary>
        /// True for any name other than the two map names, including the empty or null name before
        /// the first load.
        /// </summary>
        public bool IsCurrentSceneAdditive()
        {
            return (_currentScene != "worldmap" &&
                    _currentScene != "settlement");
        }

        public void LoadSceneWithArgs(string sceneName,
                                      bool forceReload,
                                      Dictionary<string, object> args,
                                      bool async,
                                      bool asyncAdditive = false,
                                      AdditiveAsyncCallback callback = null)
        {
            // Asking for the current scene without forceReload does nothing.
            if (sceneName != _currentScene || forceReload)
            {
                if (async && asyncAdditive && Time.time <= _lastTransitionTime + _cooldown)
                {
                    return;
                }

                // The origin is recorded only once the request is accepted; ExitAdditiveScene
                // returns to it.
                _originSceneName = _currentScene;

                if (sceneName == "dynamicloading")
                {
                    // Counts each dynamicloading request and adds the real time since startup,
                    // with two decimals, to RavenClient's user data.
                    LoadSceneCount++;
                    ClientSingleton.Instance.RavenClient.AddUserData("last-login-scene-time", Time.realtimeSinceStartup.ToString("F2"));
                }

                _sceneArgs = args;
                // Moving between world map and settlement without forceReload does not load,
                // because both live in one scene. A scene-change event lets listeners switch the
                // view, and the one-shot handler updates the names when the switch is reported
                // handled. Example: when the current scene is worldmap, a request for settlement
                // fires the event and returns, and the names stay worldmap until
                // OnSceneChangeHandled fires.
                if (forceReload==false)
                {
                    if("worldmap".Equals(sceneName) || "settlement".Equals(sceneName))
                    {
                        if ("worldmap".Equals(_currentScene) || "settlement".Equals(_currentScene))
                        {
                            Belvevik.Kotr.Events.TransitionManager.OnSceneChangeHandled -= DummySceneSwitchHandled;
                            Belvevik.Kotr.Events.TransitionManager.OnSceneChangeHandled += DummySceneSwitchHandled;
                            Belvevik.Kotr.Events.TransitionManager.TriggerSceneChange(sceneName);
                            return;
                        }
                    }
                }

                // The names are updated before loading starts, so during an async load they
                // already report the target.
                CurrentScene = sceneName;
                _currentScene = sceneName;
                _sceneArgs = args;

                bool displayLicus = true;
                if (async && asyncAdditive && Time.time <= _lastTransitionTime + _cooldown)
                {
                    displayLicus = false;
                }

                if (displayLicus)
                {
                    // Listeners hear of the change before any load begins.
                    App.TriggerOnPreSceneChange(sceneName);
                }

                // Convert all maps to settlement
                // we now have a single scene for worldmap and settlement
                // but keeping them listed separately so they can be more targeted with code
                if ("worldmap".Equals(sceneName) || "settlement".Equals(sceneName))
                {
                    sceneName = "settlement";
                }

                // There are three load paths: additive async, a coroutine with spinner and
                // callback; replacing async, a coroutine; and synchronous, which fires the loaded
                // event at once. Only the additive path uses callback.
                if (async)
                {
                    if (asyncAdditive)
                    {
                        // Additive requests inside the cooldown are dropped silently before any
                        // scene name or args change.
                        if (Time.time > _lastTransitionTime + _cooldown)
                        {
                            _lastTransitionTime = Time.time;
                            Belvevik.Kotr.Events.TransitionManager.TriggerSceneAdditiveLoading(sceneName);
                            ClientSingleton.Instance.StartCoroutine(LoadAdditiveAsync(sceneName, callback));
                        }
                    }
                    else
                    {
                        ClientSingleton.Instance.StartCoroutine(LoadAsync(sceneName));
                    }
                }
                else
                {
                    Application.LoadLevel(sceneName);
                    Resources.UnloadUnusedAssets();
                    GC.Collect();
                    App.TriggerOnSceneLoaded(sceneName);
                }
            }
        }

        private IEnumerator LoadAdditiveAsync(string sceneName, AdditiveAsyncCallback callback)
        {
            yield return ClientSingleton.Instance.StartCoroutine(FadeInLoadingSpinner());
            // Timing starts after the fade-in, so the logged duration covers the load itself.
            float start = Time.time;

            AsyncOperation async = Application.LoadLevelAdditiveAsync(sceneName);
            yield return async;

            _cameraHolder.DefaultCamerasActive(false);
            Resources.UnloadUnusedAssets();
            GC.Collect();
            Logger.LogUi(LogLevel.DEBUG, "Loading Scene:" + sceneName + " complete. Took sec:" + (Time.time - start));
            App.TriggerOnSceneLoaded(sceneName);

            if (null != callback)
            {
                callback(sceneName);
            }

            yield return ClientSingleton.Instance.StartCoroutine(FadeOutLoadingSpinner());
        }

        /// <summary>
        /// Shows no spinner: waits 0.025 s, loads the scene in place of the current one, releases
        /// assets and fires the loaded event.
        /// </summary>
        private IEnumerator LoadAsync(string sceneName)
        {
            yield return new WaitForSeconds(0.025f);
            float start = Time.time;

            AsyncOperation async = Application.LoadLevelAsync(sceneName);
            yield return async;
            Resources.UnloadUnusedAssets();
            GC.Collect();
            Logger.LogUi(LogLevel.DEBUG, "Loading Scene:" + sceneName + " complete. Took sec:" + (Time.time - start));
            App.TriggerOnSceneLoaded(sceneName);
        }

        /// <summary>
        /// Returns null when no arguments are set, when the key is absent, and when the stored
        /// value is itself null.
        /// </summary>
        public object GetSceneArg(string key)
        {
            if (null != _sceneArgs && _sceneArgs.ContainsKey(key))
            {
                return _sceneArgs[key];
            }

            return null;
        }

        /// <summary>
        /// Overwrites both names with the engine's loaded level name, so after a world map load
        /// they read settlement; also unlocks zoom.
        /// </summary>
        public void LevelWasLoaded(int level)
        {
            CurrentScene = Application.loadedLevelName;
            _currentScene = Application.loadedLevelName;
            ClientSingleton.Instance.UiModel.ZoomLocked = false;
        }

        /// <summary>
        /// Ignored inside the transition cooldown. The args are copied so the caller's dictionary
        /// is not changed, then scene_mode is added; Add throws if args already has that key. Once
        /// deferred bundles are complete, the Crafting scene loads additively; otherwise a popup
        /// receives the same arguments.
        /// </summary>
        void HandleOpenCraftingEvent(CraftingScene.SceneMode mode, Dictionary<string, object> args)
        {
            if(Time.time <= _lastTransitionTime + _cooldown){
                return;
            }
            
            Dictionary<string,object> screenArgs;
            if(null!=args)
            {
                screenArgs = new Dictionary<string, object>(args);
            }else{
                screenArgs = new Dictionary<string, object>();
            }
            screenArgs.Add("scene_mode", mode);
            if((ClientSingleton.Instance.AssetBundleManager.DeferredComplete))
            {
                LoadSceneWithArgs("Crafting", false, screenArgs, true, true);
            }else{
                Belvevik.StateManager.API.IUIStateManager stateManager = ClientSingleton.Instance.UIStateManager;
                GameObject go = stateManager.InstantiateUI("CraftingAssetsPopup", screenArgs);
                stateManager.ShowUI(go);
            }
        }

        /// <summary>
        /// Hides every stacked panel, waits for the overlay count to reach zero, then waits for the
        /// shared fader panel to exist, then raises its alpha by deltaTime times 5 each frame.
        /// Example: at 60 fps each step adds about 0.083, so full opacity takes about 12 frames,
        /// roughly 0.2 s.
        /// </summary>
        private IEnumerator FadeInLoadingSpinner()
        {
            List<string> ids = ClientSingleton.Instance.UIStateManager.GetStackPanelIds();
            foreach (string id in ids)
            {
                ClientSingleton.Instance.UIStateManager.HideUI(ClientSingleton.Instance.UIStateManager.GetFromStack(id));
            }

            // Wait until overlays are gone before fading in
            while (ClientSingleton.Instance.UIStateManager.GetUIOverlayCount() != 0)
            {
                yield return null;
            }

            // The flag is set before waiting for the fader; FadeOutLoadingSpinner clears it.
            SceneGOManager._sFadingAlready = true;
            UIPanel panel = SceneGOManager._sfader;
            while(null == panel)
            {
                yield return null;
                panel = SceneGOManager._sfader;
            }
            panel.alpha = 0f;
            panel.enabled = true;
            while(panel.alpha < 1f)
            {
                panel.alpha = Mathf.Clamp01(panel.alpha + (Time.deltaTime * 5f));
                yield return null;
            }
        }

        /// <summary>
        /// Relies on the fader panel existing, as FadeInLoadingSpinner waited for it. Alpha falls
        /// at the same rate, and then the panel is disabled.
        /// </summary>
        private IEnumerator FadeOutLoadingSpinner()
        {
            UIPanel panel = SceneGOManager._sfader;
            panel.alpha = 1f;
            panel.enabled = true;
            while(panel.alpha > 0f)
            {
                panel.alpha = Mathf.Clamp01(panel.alpha - (Time.deltaTime*5f));
                yield return null;
            }

            panel.enabled = false;
            SceneGOManager._sFadingAlready = false;
        }
    }
}
