// Stand-in for the Unity engine's Object (not the real engine): names, destroy/instantiate, find, and Unity's "destroyed equals null".
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        int _instanceId = System.Threading.Interlocked.Increment(ref s_nextId);
        string _name = "";
        internal bool _destroyed;

        public Object()
        {
            if (!(this is GameObject) && !(this is Component)) Resources.Track(this);
        }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID() { return _instanceId; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override int GetHashCode() { return _instanceId; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o == null) return false;
            return this == o;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an == bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- destroy ----

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored here, while Unity refuses, with an error, to
            // destroy an asset unless it is true.
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

        // Overridden by GameObject and Component, which have a life cycle to end.
        internal virtual void DestroyNow()
        {
            _destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject._dontDestroyOnLoad = true;
        }

        // ---- instantiate ----

        public static Object Instantiate(Object original)
        {
            return CloneObject(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = CloneObject(original, null);
            Transform t = TransformOf(clone);
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)CloneObject(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        static Transform TransformOf(Object o)
        {
            if (o is GameObject) return ((GameObject)o).transform;
            if (o is Component) return ((Component)o).transform;
            return null;
        }

        static Object CloneObject(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp != null) go = comp.gameObject;
            if (go != null)
            {
                GameObject clone = Cloner.CloneHierarchy(go, parent);
                if (comp == null) return clone;
                int index = go.IndexOfComponent(comp);
                return clone.ComponentAt(index);
            }
            // This is a shallow copy, so fields that hold arrays, lists or other objects stay
            // shared with the original, while Unity copies the object's serialized data into the
            // clone.
            Object copy = (Object)original.MemberwiseClone();
            copy.ResetIdentity();
            copy.name = original.name + "(Clone)";
            Resources.Track(copy);
            return copy;
        }

        // A memberwise clone keeps the instance id of its source; give it its own.
        void ResetIdentity()
        {
            _instanceId = System.Threading.Interlocked.Increment(ref s_nextId);
            _destroyed = false;
        }

        // ---- find ----

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.ComponentList)
                {
                    if (type.IsInstanceOfType(c)) found.Add(c);
                }
            }
            // As the engine: the array is of the type asked for, so that "FindObjectsOfType(typeof(T)) as T[]" works.
            Object[] typed = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            found.CopyTo(typed);
            return typed;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }
    }
}
