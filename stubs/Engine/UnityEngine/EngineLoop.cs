// Stand-in for the Unity engine's player loop (not the real engine): EngineLoop is a STUB-ONLY class, the host's and the tests' handle on the stand-in engine.
// It registers scenes and prefabs, loads scenes, runs frames (Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, destroys, scene loads)
// and drives the life cycle of every GameObject and MonoBehaviour. Game code never calls it; Unity has no such class.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        // ---- registrations (kept by Reset) ----
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly List<string> s_sceneOrder = new List<string>();
        static readonly Dictionary<string, Action<GameObject>> s_prefabs = new Dictionary<string, Action<GameObject>>();

        // ---- live state (cleared by Reset) ----
        static readonly List<GameObject> s_gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<MonoBehaviour> s_deferred = new List<MonoBehaviour>();
        static int s_deferDepth;
        static int s_assetDepth;
        static PendingLoad s_pendingLoad;
        internal static readonly Dictionary<string, Object> s_assetCache = new Dictionary<string, Object>();
        static string s_persistentDataPath;
        static string s_playerPrefsFile;

        // Number of web requests in flight (WWW and the other stand-ins' HTTP); RunUntil paces frames to real time while it is above zero.
        internal static int s_requestsInFlight;

        class PendingLoad
        {
            public string Name;
            public bool Additive;
            public AsyncOperation Operation;
        }

        /// <summary>Folder that Resources.Load reads (files named after the resource path plus an extension).</summary>
        public static string ResourcesRoot
        {
            get { return s_resourcesRoot; }
            set { s_resourcesRoot = value; s_assetCache.Clear(); }
        }

        static string s_resourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Root of Application.persistentDataPath and the other data paths; a folder under the temp dir by default.</summary>
        public static string PersistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null) s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
                Directory.CreateDirectory(s_persistentDataPath);
                return s_persistentDataPath;
            }
            set { s_persistentDataPath = value; SystemInfo.ForgetDeviceId(); }
        }

        /// <summary>When set, PlayerPrefs.Save writes the prefs to this JSON file, and setting it loads that file. Null keeps them in memory only.</summary>
        public static string PlayerPrefsFile
        {
            get { return s_playerPrefsFile; }
            set { s_playerPrefsFile = value; PlayerPrefs.LoadFrom(value); }
        }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build)
        {
            if (!s_scenes.ContainsKey(name)) s_sceneOrder.Add(name);
            s_scenes[name] = build;
        }

        public static void RegisterPrefab(string resourcePath, Action<GameObject> fill)
        {
            s_prefabs[resourcePath] = fill;
            s_assetCache.Remove(resourcePath);
        }

        /// <summary>Loads a registered scene at the end of the current frame (what Application.LoadLevel and SceneManager.LoadScene call).</summary>
        public static void LoadScene(string name)
        {
            LoadScene(name, false);
        }

        internal static AsyncOperation LoadScene(string name, bool additive)
        {
            AsyncOperation op = new AsyncOperation();
            if (name == null || !s_scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                op.Complete();
                return op;
            }
            if (s_pendingLoad != null) s_pendingLoad.Operation.Complete();
            s_pendingLoad = new PendingLoad { Name = name, Additive = additive, Operation = op };
            return op;
        }

        internal static int SceneIndex(string name) { return s_sceneOrder.IndexOf(name); }

        internal static string SceneName(int index) { return index >= 0 && index < s_sceneOrder.Count ? s_sceneOrder[index] : null; }

        internal static int SceneCount { get { return s_sceneOrder.Count; } }

        // ---- the frame ----

        static bool s_inFrame;
        static Thread s_mainThread;

        // The thread that runs the frames (any thread counts before the first frame).
        internal static bool OnMainThread { get { return s_mainThread == null || s_mainThread == Thread.CurrentThread; } }

        /// <summary>Runs one frame.</summary>
        public static void Frame(float deltaTime = 1f / 30f)
        {
            if (s_inFrame) throw new InvalidOperationException("EngineLoop.Frame called from inside a frame");
            s_inFrame = true;
            s_mainThread = Thread.CurrentThread;
            try
            {
                Time.Advance(deltaTime);
                Application.FireQueuedLogs();
                RunPendingStarts();
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    ScriptInfo info = ScriptInfo.Of(mb.GetType());
                    // FixedUpdate runs exactly once per frame here, whatever deltaTime is. Unity
                    // runs it zero or more times per frame to keep to its fixed timestep.
                    if (info.FixedUpdate != null && mb._started && mb.isActiveAndEnabled && !mb._destroyed) Invoke(mb, info.FixedUpdate, null);
                }
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    ScriptInfo info = ScriptInfo.Of(mb.GetType());
                    if (info.Update != null && mb._started && mb.isActiveAndEnabled && !mb._destroyed) Invoke(mb, info.Update, null);
                }
                Invokes.RunDue();
                Coroutines.ResumeDue(false);
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    ScriptInfo info = ScriptInfo.Of(mb.GetType());
                    if (info.LateUpdate != null && mb._started && mb.isActiveAndEnabled && !mb._destroyed) Invoke(mb, info.LateUpdate, null);
                }
                Coroutines.ResumeDue(true);
                RunPendingDestroys();
                RunPendingLoad();
            }
            finally
            {
                s_inFrame = false;
            }
        }

        /// <summary>Runs frames until done() is true (true) or the real-time timeout passes (false).</summary>
        public static bool RunUntil(Func<bool> done, double timeoutSeconds, float deltaTime = 1f / 30f)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                if (done()) return true;
                if (sw.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Frame(deltaTime);
                if (Volatile.Read(ref s_requestsInFlight) > 0)
                    Thread.Sleep(Math.Max(1, (int)(deltaTime * 1000f)));
                else if (!WorkPending())
                    Thread.Sleep(1);
            }
        }

        // True when the next frame has something to do at once (a Start, a coroutine waiting one frame, a destroy or a scene load).
        static bool WorkPending()
        {
            if (s_pendingLoad != null || s_pendingDestroys.Count > 0) return true;
            foreach (MonoBehaviour mb in s_behaviours)
                if (!mb._started && mb._awoken && mb.isActiveAndEnabled) return true;
            return Coroutines.AnyWaitingOneFrame();
        }

        /// <summary>Destroys every object and clears time, pending destroys and scene loads (registrations stay). Tests call it between tests.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_gameObjects.Where(g => g.transform.parent == null).ToList())
                if (!go._destroyed) DestroyGameObject(go);
            s_gameObjects.Clear();
            s_behaviours.Clear();
            s_pendingDestroys.Clear();
            s_deferred.Clear();
            s_deferDepth = 0;
            s_assetDepth = 0;
            s_pendingLoad = null;
            s_assetCache.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Time.Reset();
            QuitRequested = false;
            Application.ResetLevel();
            Resources.ClearTracked();
        }

        // ---- registry ----

        // Removes that very object: List.Remove goes by Equals, which (as in Unity) holds for any two destroyed objects.
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        internal static IEnumerable<GameObject> AllGameObjects() { return s_gameObjects.ToArray(); }

        internal static void Register(GameObject go)
        {
            if (s_assetDepth > 0) { go._isAsset = true; return; }
            s_gameObjects.Add(go);
        }

        internal static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // ---- components and the life cycle ----

        internal static Component Construct(GameObject go, Type type)
        {
            Component.s_constructingFor = go;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c._gameObject = go;
                return c;
            }
            finally
            {
                Component.s_constructingFor = null;
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go._destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform)) return go.transform;
            BeginDefer();
            Component c;
            try
            {
                // Only RequireComponent is read here, and DisallowMultipleComponent is never
                // checked, so a second copy of such a script is added. Unity refuses to add it.
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                        if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
                c = Construct(go, type);
                go.ComponentList.Add(c);
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    s_behaviours.Add(mb);
                    mb._deferred = true;
                    s_deferred.Add(mb);
                }
                SerializedFields.Fill(c);
            }
            finally
            {
                EndDefer();
            }
            return c;
        }

        internal static void AddedByClone(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            s_behaviours.Add(mb);
            mb._deferred = true;
            s_deferred.Add(mb);
        }

        // While deferred (scene build, Instantiate, AddComponent filling references), new scripts get Awake/OnEnable only when the outermost step ends, as Unity does after deserializing.
        internal static void BeginDefer() { s_deferDepth++; }

        internal static void EndDefer()
        {
            if (--s_deferDepth > 0) return;
            List<MonoBehaviour> batch = s_deferred.ToList();
            s_deferred.Clear();
            foreach (MonoBehaviour mb in batch) mb._deferred = false;
            foreach (MonoBehaviour mb in batch)
            {
                if (mb._destroyed || mb.gameObject._isAsset || !mb.gameObject.activeInHierarchy) continue;
                Awaken(mb);
            }
        }

        internal static void BeginAsset() { s_assetDepth++; }

        internal static void EndAsset() { s_assetDepth--; }

        // Awake (once) and OnEnable (when enabled) for a script whose object is active in the hierarchy; after its first Awake
        // (and OnEnable) the script gets OnApplicationPause(false), as Unity sends it to each script as its object starts.
        static void Awaken(MonoBehaviour mb)
        {
            if (mb._destroyed || mb._deferred || mb.gameObject._isAsset) return;
            ScriptInfo info = ScriptInfo.Of(mb.GetType());
            bool first = !mb._awoken;
            if (first)
            {
                mb._awoken = true;
                if (info.Awake != null) Invoke(mb, info.Awake, null);
            }
            if (mb._enabled && !mb._onEnableCalled && !mb._destroyed && mb.gameObject.activeInHierarchy)
            {
                mb._onEnableCalled = true;
                if (info.OnEnable != null) Invoke(mb, info.OnEnable, null);
            }
            if (first && info.OnApplicationPause != null && !mb._destroyed) Invoke(mb, info.OnApplicationPause, new object[] { false });
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb._onEnableCalled) return;
            mb._onEnableCalled = false;
            ScriptInfo info = ScriptInfo.Of(mb.GetType());
            if (info.OnDisable != null) Invoke(mb, info.OnDisable, null);
        }

        internal static void HierarchyActiveChanged(GameObject root, bool nowActive)
        {
            if (root._isAsset) return;
            foreach (GameObject go in ActiveSubtree(root))
            {
                foreach (Component c in go.ComponentList.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb._destroyed || mb._deferred) continue;
                    if (nowActive)
                    {
                        if (go.activeInHierarchy) Awaken(mb);
                    }
                    else
                    {
                        Coroutines.StopAll(mb);
                        Disable(mb);
                    }
                }
            }
        }

        // The root and the descendants whose own active flag is set (those whose activeInHierarchy follows the root's).
        static List<GameObject> ActiveSubtree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>();
            list.Add(root);
            foreach (Transform c in Enumerable.Reverse(root.transform._children)) stack.Push(c);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (!t.gameObject.activeSelf) continue;
                list.Add(t.gameObject);
                foreach (Transform c in Enumerable.Reverse(t._children)) stack.Push(c);
            }
            return list;
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb._destroyed || mb._deferred || mb.gameObject == null || mb.gameObject._isAsset) return;
            if (!mb.gameObject.activeInHierarchy) return;
            if (mb._enabled) Awaken(mb);
            else Disable(mb);
        }

        static void RunPendingStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (mb._started || !mb._awoken || mb._destroyed || !mb.isActiveAndEnabled) continue;
                    mb._started = true;
                    any = true;
                    ScriptInfo info = ScriptInfo.Of(mb.GetType());
                    if (info.Start == null) continue;
                    object result = Invoke(mb, info.Start, null);
                    System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
                    if (routine != null && !mb._destroyed && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, routine, null);
                }
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        static void RunPendingDestroys()
        {
            List<KeyValuePair<Object, float>> due = s_pendingDestroys.Where(p => p.Value <= Time.time).ToList();
            foreach (KeyValuePair<Object, float> p in due) s_pendingDestroys.Remove(p);
            foreach (KeyValuePair<Object, float> p in due)
                if (!p.Key._destroyed) p.Key.DestroyNow();
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go._destroyed || go._destroying) return;
            List<GameObject> all = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            foreach (GameObject g in all) g._destroying = true;
            if (go.activeInHierarchy)
            {
                foreach (GameObject g in all)
                {
                    if (!g.activeInHierarchy) continue;
                    foreach (Component c in g.ComponentList.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb == null || mb._destroyed) continue;
                        Coroutines.StopAll(mb);
                        Disable(mb);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.ComponentList.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb._destroyed || !mb._awoken) continue;
                    ScriptInfo info = ScriptInfo.Of(mb.GetType());
                    if (info.OnDestroy != null) Invoke(mb, info.OnDestroy, null);
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.ComponentList.ToArray()) Forget(c);
                g._destroyed = true;
                RemoveRef(s_gameObjects, g);
            }
            go.transform.DetachFromParent();
        }

        internal static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !(c.gameObject != null && c.gameObject._isAsset))
            {
                Coroutines.StopAll(mb);
                Disable(mb);
                if (mb._awoken)
                {
                    ScriptInfo info = ScriptInfo.Of(mb.GetType());
                    if (info.OnDestroy != null) Invoke(mb, info.OnDestroy, null);
                }
            }
            Forget(c);
            if (!ReferenceEquals(c.gameObject, null)) RemoveRef(c.gameObject.ComponentList, c);
        }

        static void Forget(Component c)
        {
            c._destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            RemoveRef(s_behaviours, mb);
            Coroutines.StopAll(mb);
            Invokes.Cancel(mb, null);
        }

        // ---- scenes ----

        static void RunPendingLoad()
        {
            PendingLoad load = s_pendingLoad;
            if (load == null) return;
            s_pendingLoad = null;
            if (!load.Additive)
            {
                foreach (GameObject go in s_gameObjects.Where(g => g.transform.parent == null && !g._dontDestroyOnLoad).ToList())
                    if (!go._destroyed) DestroyGameObject(go);
                Application.SetLoadedLevel(load.Name, SceneIndex(load.Name));
                Time.LevelLoaded();
            }
            BeginDefer();
            try
            {
                s_scenes[load.Name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                EndDefer();
            }
            load.Operation.Complete();
            if (!load.Additive)
            {
                int level = SceneIndex(load.Name);
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (mb._destroyed || !mb.isActiveAndEnabled) continue;
                    MethodInfo m = ScriptInfo.Of(mb.GetType()).OnLevelWasLoaded;
                    if (m != null) Invoke(mb, m, new object[] { level });
                }
            }
        }

        // ---- prefabs ----

        // A prefab asset: built once per path, outside the scene (its scripts do not run); Instantiate makes live copies.
        internal static GameObject LoadPrefab(string path)
        {
            Object cached;
            if (s_assetCache.TryGetValue(path, out cached) && cached is GameObject && !cached._destroyed) return (GameObject)cached;
            Action<GameObject> fill;
            bool registered = s_prefabs.TryGetValue(path, out fill);
            BeginAsset();
            GameObject go;
            try
            {
                go = new GameObject(registered ? LastSegment(path) : path);
                if (registered)
                {
                    try { fill(go); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            finally
            {
                EndAsset();
            }
            s_assetCache[path] = go;
            return go;
        }

        internal static bool HasPrefab(string path) { return s_prefabs.ContainsKey(path); }

        internal static string LastSegment(string path)
        {
            int slash = path.LastIndexOf('/');
            return slash < 0 ? path : path.Substring(slash + 1);
        }

        // ---- calling scripts ----

        // Calls a script method; an exception is logged (as Unity does) and does not stop the frame.
        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        static readonly Dictionary<string, MethodInfo> s_messageCache = new Dictionary<string, MethodInfo>();

        // A method named methodName (any access, searched from the most derived class up) taking no argument or one that accepts value.
        internal static MethodInfo FindMessageMethod(Type type, string methodName, object value)
        {
            string key = type.AssemblyQualifiedName + ":" + methodName + ":" + (value == null ? "" : value.GetType().FullName);
            MethodInfo found;
            lock (s_messageCache)
                if (s_messageCache.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))))
                    {
                        // With a value, the one-argument form wins; without, the no-argument form.
                        if (found == null || ps.Length == (value != null ? 1 : 0)) found = m;
                    }
                }
                if (found != null) break;
            }
            lock (s_messageCache) s_messageCache[key] = found;
            return found;
        }

        internal sealed class ScriptInfo
        {
            static readonly Dictionary<Type, ScriptInfo> s_cache = new Dictionary<Type, ScriptInfo>();
            public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnLevelWasLoaded;

            public static ScriptInfo Of(Type type)
            {
                ScriptInfo info;
                if (s_cache.TryGetValue(type, out info)) return info;
                info = new ScriptInfo
                {
                    Awake = Find(type, "Awake", 0),
                    Start = Find(type, "Start", 0),
                    Update = Find(type, "Update", 0),
                    LateUpdate = Find(type, "LateUpdate", 0),
                    FixedUpdate = Find(type, "FixedUpdate", 0),
                    OnEnable = Find(type, "OnEnable", 0),
                    OnDisable = Find(type, "OnDisable", 0),
                    OnDestroy = Find(type, "OnDestroy", 0),
                    OnApplicationQuit = Find(type, "OnApplicationQuit", 0),
                    OnApplicationPause = Find(type, "OnApplicationPause", 1),
                    OnLevelWasLoaded = Find(type, "OnLevelWasLoaded", 1) };
                s_cache[type] = info;
                return info;
            }

            static MethodInfo Find(Type type, string name, int parameters)
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition && !m.IsAbstract) return m;
                return null;
            }
        }

        /// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause to every awoken script, as Unity sends it.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb._destroyed || !mb._awoken) continue;
                MethodInfo m = ScriptInfo.Of(mb.GetType()).OnApplicationPause;
                if (m != null) Invoke(mb, m, new object[] { paused });
            }
        }

        internal static void ApplicationQuit()
        {
            QuitRequested = true;
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb._destroyed || !mb._awoken) continue;
                MethodInfo m = ScriptInfo.Of(mb.GetType()).OnApplicationQuit;
                if (m != null) Invoke(mb, m, null);
            }
        }
    }
}
