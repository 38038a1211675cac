// Stand-in for the Unity engine's serialization of scripts (not the real engine): blank serialized references for scripts (no scene file exists)
// and the deep copy that Instantiate makes of a GameObject hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Picks the fields that count as serialized for a type, caches them per type, and uses that
    /// list three ways. Fill gives null reference fields of game scripts blank values. FromJson
    /// writes the fields named in a JSON object. Cloner.CloneHierarchy copies a GameObject tree and
    /// its components, then points references into the source tree at their clones. Cloning builds
    /// every object and component first and copies fields only after that, all inside
    /// EngineLoop.BeginDefer and EndDefer.
    /// </summary>
    internal static class SerializedFields
    {
        /// <summary>
        /// Nested [Serializable] objects stop at this depth in this stub; Unity's own limit is 10
        /// levels.
        /// </summary>
        internal const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        // The fields Unity would serialize: public or [SerializeField], not static/readonly/const, not [NonSerialized]; base classes included.
        internal static FieldInfo[] Of(Type type)
        {
            FieldInfo[] fields;
            if (s_fields.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            s_fields[type] = fields;
            return fields;
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            // Any struct passes here, whereas Unity serializes only primitives, enums, its own
            // built-in structs and structs marked [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            // Through this recursion, nested collections such as int[][] or List<int[]> pass as
            // serializable, though Unity does not serialize them.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            return IsPlainSerializable(t);
        }

        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        // For a game script (a type not defined by the stand-ins): null serialized fields get blank values, as the scene file would have given them something.
        internal static void Fill(Component c)
        {
            Type type = c.GetType();
            if (EngineLoop.IsStandIn(type)) return;
            FillObject(c, type, c.gameObject, 0);
        }

        static void FillObject(object target, Type type, GameObject owner, int depth)
        {
            foreach (FieldInfo f in Of(type))
            {
                if (EngineLoop.IsStandIn(f.DeclaringType) || f.FieldType.IsValueType) continue;
                if (f.GetValue(target) != null) continue;
                object blank = Blank(f.FieldType, f.Name, owner, depth);
                if (blank != null) f.SetValue(target, blank);
            }
        }

        static object Blank(Type t, string name, GameObject owner, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            // In Unity, an unassigned GameObject, Transform or component reference stays null.
            // This stub instead makes a child object under the owner, named after the field, and
            // returns that object or a component added to it.
            if (t == typeof(GameObject)) return Child(owner, name);
            if (t == typeof(Transform)) return Child(owner, name).transform;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (!EngineLoop.IsStandIn(t) || t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
                return Child(owner, name).AddComponent(t);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                // Missing art is blank: a blank texture, material, sound... (not text, which is data).
                if (!EngineLoop.IsStandIn(t) || t.IsAbstract || t == typeof(Object) || t == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(t)) return null;
                if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                Object asset = (Object)Activator.CreateInstance(t, true);
                asset.name = name;
                return asset;
            }
            if (IsPlainSerializable(t) && depth < MaxDepth)
            {
                object o = Activator.CreateInstance(t, true);
                FillObject(o, t, owner, depth + 1);
                return o;
            }
            return null;
        }

        // Sets the serialized fields named in a JSON object (strings, numbers, booleans, enums by name or number, arrays/lists, nested [Serializable] objects).
        internal static void FromJson(object target, string json)
        {
            using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(json))
                Populate(target, target.GetType(), doc.RootElement, 0);
        }

        static void Populate(object target, Type type, System.Text.Json.JsonElement obj, int depth)
        {
            if (obj.ValueKind != System.Text.Json.JsonValueKind.Object) return;
            foreach (FieldInfo f in Of(type))
            {
                System.Text.Json.JsonElement value;
                if (!obj.TryGetProperty(f.Name, out value)) continue;
                f.SetValue(target, FromJsonValue(value, f.FieldType, depth));
            }
        }

        static object FromJsonValue(System.Text.Json.JsonElement v, Type t, int depth)
        {
            if (v.ValueKind == System.Text.Json.JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == System.Text.Json.JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == System.Text.Json.JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                System.Text.Json.JsonElement[] items = v.EnumerateArray().ToArray();
                Array a = Array.CreateInstance(e, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(FromJsonValue(items[i], e, depth), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (System.Text.Json.JsonElement item in v.EnumerateArray()) list.Add(FromJsonValue(item, t.GetGenericArguments()[0], depth));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(t) || depth >= MaxDepth) return null;
            object o = Activator.CreateInstance(t, true);
            Populate(o, t, v, depth + 1);
            return o;
        }

        static GameObject Child(GameObject owner, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(owner.transform, false);
            child.layer = owner.layer;
            return child;
        }
    }

    // Instantiate of a GameObject: new objects and components of the same types, serialized fields copied,
    // references into the source hierarchy pointed at the clones; Awake/OnEnable run once the whole copy exists.
    internal static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            EngineLoop.BeginDefer();
            try
            {
                root = CloneNode(source, map, pairs);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                foreach (KeyValuePair<Component, Component> p in pairs)
                    CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
            }
            finally
            {
                EngineLoop.EndDefer();
            }
            return root;
        }

        static GameObject CloneNode(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name);
            map[src] = go;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            if (!src.activeSelf) go.SetActive(false);
            Transform st = src.transform, ct = go.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in src.ComponentList.ToArray())
            {
                if (c is Transform || c._destroyed) continue;
                Component copy = EngineLoop.Construct(go, c.GetType());
                go.ComponentList.Add(copy);
                EngineLoop.AddedByClone(copy);
                Behaviour sb = c as Behaviour;
                if (sb != null) ((Behaviour)copy)._enabled = sb._enabled;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st._children.ToArray())
            {
                GameObject cc = CloneNode(child.gameObject, map, pairs);
                cc.transform.SetParent(ct, false);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields.Of(type))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object uo = value as Object;
            if (uo != null)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            if (t.IsValueType || t == typeof(string)) return value;
            if (t.IsArray)
            {
                Array a = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            if (depth >= SerializedFields.MaxDepth) return null;
            object o = Activator.CreateInstance(t, true);
            CopyFields(value, o, t, map, depth + 1);
            return o;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
