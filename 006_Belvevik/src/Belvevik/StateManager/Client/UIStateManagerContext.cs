/*
 * Lazily created singleton holding the state manager and the hooks the library calls through for
 * loading assets, cache parents, logging, manager lookup and depth calculation. Every hook starts
 * as a minimal default and is a settable property, so the app can replace any of them after first
 * touching Instance.
 */
using Belvevik.StateManager.API;
using Belvevik.StateManager.Manager;
using Belvevik.StateManager.Utils;
using UnityEngine;

namespace Belvevik.StateManager.Client {
    public class UIStateManagerContext {
        private UIStateManager _stateManager;

        public UIStateManagerContext(UIStateManager stateManager, SMLogLevel logFilterLevel = SMLogLevel.WARN) {
            _stateManager = stateManager;

            AssetLoader = DefaultAssetLoader;
            CacheParent = DefaultUICacheParent;
            Log = DefaultLog;
            UIStateManager = DefaultStateManager;
            CalcDepth = DefaultCalcDepth;
            LogFilter = logFilterLevel;
        }

        private static UIStateManagerContext _context = null;

        public static UIStateManagerContext Instance {
            get {
                // Built on first access with the z-range limits from StateManagerUtils and a WARN
                // log filter; every later access returns this same object.
                if (_context == null) {
                    _context = new UIStateManagerContext(new UIStateManager(StateManagerUtils.BackMostZPos,
                        StateManagerUtils.FrontMostZPos, StateManagerUtils.MinZPerUI, StateManagerUtils.MaxZPerUI,
                        StateManagerUtils.HudBackZPos));
                }

                return _context;
            }
        }

        public AppLoadAssetHook AssetLoader { get; set; }
        public AppGetUICacheParentHook CacheParent { get; set; }
        public AppLogHook Log { get; set; }
        public AppGetUIStateManagerInstanceHook UIStateManager { get; set; }
        public AppCalcGameObjectDepthHook CalcDepth { get; set; }
        public SMLogLevel LogFilter { get; set; }

        /// <summary>
        /// Placeholder defaults: the loader ignores resourceId and returns a new empty GameObject,
        /// and the cache parent creates a fresh GameObject on each call.
        /// </summary>
        private GameObject DefaultAssetLoader(string resourceId) {
            return new GameObject();
        }

        private Transform DefaultUICacheParent() {
            return new GameObject().transform;
        }

        private void DefaultLog(SMLogLevel level, string message) {
            // WARN, ERROR and FATAL always reach the Unity console regardless of LogFilter; DEBUG
            // and any other level print only when LogFilter compares at or above DEBUG.
            switch (level) {
                case SMLogLevel.WARN: {
                    Debug.LogWarning(message);
                    break;
                }
                case SMLogLevel.ERROR: {
                    Debug.LogError(message);
                    break;
                }
                case SMLogLevel.DEBUG: {
                    if (LogFilter >= SMLogLevel.DEBUG) {
                        Debug.Log(message);
                    }

                    break;
                }
                case SMLogLevel.FATAL: {
                    Debug.LogError(message);
                    break;
                }
                default: {
                    if (LogFilter >= SMLogLevel.DEBUG) {
                        Debug.Log(message);
                    }

                    break;
                }
            }
        }

        private IUIStateManager DefaultStateManager() {
            return _stateManager;
        }

        /// <summary>
        /// Puts every object at depth 0 until the app supplies its own calculation.
        /// </summary>
        private float DefaultCalcDepth(GameObject go) {
            return 0f;
        }
    }
}
