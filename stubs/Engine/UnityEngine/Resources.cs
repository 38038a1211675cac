// Stand-in for the Unity engine's Resources and TextAsset (not the real engine): text from files under EngineLoop.ResourcesRoot,
// prefabs from EngineLoop.RegisterPrefab (else a blank GameObject), a ScriptableObject from a JSON file of its serialized fields, blank art for the other asset types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text
        {
            get
            {
                // A UTF-8 byte order mark is not part of the text, as in Unity.
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }

        public byte[] bytes { get { return _bytes; } }

        public override string ToString() { return text; }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
            Complete();
        }

        public Object asset { get; private set; }
    }

    public sealed class Resources
    {
        static readonly List<WeakReference<Object>> s_tracked = new List<WeakReference<Object>>();

        // Assets (textures, materials, ...) made by anyone, for FindObjectsOfTypeAll.
        internal static void Track(Object o)
        {
            lock (s_tracked) s_tracked.Add(new WeakReference<Object>(o));
        }

        internal static void ClearTracked()
        {
            lock (s_tracked) s_tracked.Clear();
        }

        public static Object Load(string path)
        {
            return LoadTextFile(path) ?? (Object)EngineLoop.LoadPrefab(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type t = systemTypeInstance;
            if (t.IsAssignableFrom(typeof(TextAsset)))
            {
                TextAsset text = LoadTextFile(path);
                if (text != null || t == typeof(TextAsset)) return text;
            }
            if (t.IsAssignableFrom(typeof(GameObject))) return EngineLoop.LoadPrefab(path);
            if (typeof(Component).IsAssignableFrom(t)) return BlankAsset(path, t);
            string key = path + "|" + t.FullName;
            Object cached;
            if (EngineLoop.s_assetCache.TryGetValue(key, out cached) && !cached._destroyed) return cached;
            if (typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
            {
                // A game's settings asset ships as a JSON file of its serialized fields (Unity's own .asset files have no reader here).
                TextAsset json = LoadTextFile(path);
                if (json == null) return null;
                ScriptableObject so = ScriptableObject.CreateInstance(t);
                so.name = EngineLoop.LastSegment(path);
                SerializedFields.FromJson(so, json.text);
                EngineLoop.s_assetCache[key] = so;
                return so;
            }
            if (!EngineLoop.IsStandIn(t) || t.IsAbstract) return null;
            Object blank = BlankAsset(path, t);
            EngineLoop.s_assetCache[key] = blank;
            return blank;
        }

        // Missing art is blank: a component type comes on the (registered or blank) prefab of that path; other stand-in asset types as a blank instance.
        internal static Object BlankAsset(string path, Type t)
        {
            if (t.IsAssignableFrom(typeof(GameObject))) return EngineLoop.LoadPrefab(path);
            if (typeof(Component).IsAssignableFrom(t))
            {
                GameObject prefab = EngineLoop.LoadPrefab(path);
                Component c = prefab.GetComponent(t);
                if (c == null && !t.IsAbstract && EngineLoop.IsStandIn(t))
                {
                    EngineLoop.BeginAsset();
                    try { c = prefab.AddComponent(t); }
                    finally { EngineLoop.EndAsset(); }
                }
                return c;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t) || !EngineLoop.IsStandIn(t) || t.IsAbstract) return null;
            Object blank = (Object)Activator.CreateInstance(t, true);
            blank.name = EngineLoop.LastSegment(path);
            return blank;
        }

        /// <summary>
        /// The load runs at once on the calling thread, so the request is already complete when
        /// returned, unlike Unity, which loads in the background and completes the request on a
        /// later frame.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(Load(path)); }

        /// <summary>
        /// Nothing is freed here and the operation comes back already complete, unlike Unity, which
        /// unloads the assets that nothing references over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in EngineLoop.s_assetCache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList())
                EngineLoop.s_assetCache.Remove(key);
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.ComponentList)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            lock (s_tracked)
            {
                s_tracked.RemoveAll(w => { Object o; return !w.TryGetTarget(out o) || o._destroyed; });
                foreach (WeakReference<Object> w in s_tracked)
                {
                    Object o;
                    if (w.TryGetTarget(out o) && type.IsInstanceOfType(o)) found.Add(o);
                }
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        }

        // A text resource: a file under ResourcesRoot named path plus any extension (Unity ignores the extension and its case).
        static TextAsset LoadTextFile(string path)
        {
            string full = Path.Combine(EngineLoop.ResourcesRoot, path.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            string file = Directory.GetFiles(dir)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase) && Path.GetExtension(f) != "")
                .OrderBy(f => Path.GetFileNameWithoutExtension(f) == name ? 0 : 1)
                .FirstOrDefault();
            if (file == null) return null;
            TextAsset asset = new TextAsset(File.ReadAllBytes(file));
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }
    }
}
