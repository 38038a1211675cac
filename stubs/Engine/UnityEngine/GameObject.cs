// Stand-in for the Unity engine's GameObject (not the real engine): hierarchy, components, activation, tags and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        readonly Transform _transform;
        bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        internal bool _isAsset;
        internal bool _destroying;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = (Transform)EngineLoop.Construct(this, typeof(Transform));
            ComponentList.Add(_transform);
            EngineLoop.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        // Unity 4's shortcuts to a component of this object.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public bool isStatic { get; set; }

        public string tag
        {
            get { return _tag; }
            // Any string is kept here, and null or empty becomes "Untagged". Unity throws for a
            // tag that is not defined in its tag manager.
            set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// A tag that is not defined just gives false here, where Unity logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) { return _tag == tag; }

        // ---- activation ----

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf) return false;
                Transform p = _transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object is ignored silently here. Unity throws MissingReferenceException
            // when SetActive is called on a destroyed GameObject.
            if (_activeSelf == value || _destroyed) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after) EngineLoop.HierarchyActiveChanged(this, after);
        }

        // ---- components ----

        internal int IndexOfComponent(Component c) { return ComponentList.IndexOf(c); }

        internal Component ComponentAt(int index) { return ComponentList[index]; }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return EngineLoop.AddComponent(this, componentType);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentList)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            return ComponentList.Where(c => !c._destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return ComponentList.Where(c => !c._destroyed && c is T).Cast<T>().ToArray();
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (Transform t in _transform.SelfAndDescendants())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            foreach (Transform t in _transform.SelfAndDescendants())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                found.AddRange(t.gameObject.GetComponents(type));
            }
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        // ---- messages ----

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (Transform t in _transform.SelfAndDescendants().ToList())
                any |= t.gameObject.Deliver(methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // Calls methodName on every MonoBehaviour of this object (messages reach active objects only, as in Unity).
        bool Deliver(string methodName, object value)
        {
            if (_destroyed || !activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in ComponentList.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb._destroyed) continue;
                MethodInfo m = EngineLoop.FindMessageMethod(mb.GetType(), methodName, value);
                if (m == null) continue;
                any = true;
                object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { value };
                EngineLoop.Invoke(mb, m, args);
            }
            return any;
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in EngineLoop.AllGameObjects())
                {
                    if (go.transform.parent != null || go.name != rootName) continue;
                    Transform t = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineLoop.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null here, where Unity throws for it.
            return EngineLoop.AllGameObjects().FirstOrDefault(g => g._tag == tag && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.AllGameObjects().Where(g => g._tag == tag && g.activeInHierarchy).ToArray();
        }

        internal override void DestroyNow()
        {
            EngineLoop.DestroyGameObject(this);
        }
    }
}
