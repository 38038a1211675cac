// Stand-in for the Unity engine's Component and Behaviour (not the real engine): a part of a GameObject, forwarding to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_constructingFor;

        internal GameObject _gameObject;

        public Component()
        {
            _gameObject = s_constructingFor;
            s_constructingFor = null;
        }

        public GameObject gameObject { get { return _gameObject; } }

        public Transform transform { get { return _gameObject != null ? _gameObject.transform : null; } }

        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : base.name; }
            set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
        }

        // Unity 4's shortcuts to a sibling component.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }

        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

        public Component GetComponent(string type) { return _gameObject.GetComponent(type); }

        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }

        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }

        public Component GetComponentInChildren(Type t) { return _gameObject.GetComponentInChildren(t); }

        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }

        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(t, includeInactive); }

        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        public Component GetComponentInParent(Type t) { return _gameObject.GetComponentInParent(t); }

        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }

        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }

        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessageUpwards(methodName, value, options); }

        public void BroadcastMessage(string methodName) { _gameObject.BroadcastMessage(methodName); }

        public void BroadcastMessage(string methodName, object parameter) { _gameObject.BroadcastMessage(methodName, parameter); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, parameter, options); }

        internal override void DestroyNow()
        {
            EngineLoop.DestroyComponent(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                EngineLoop.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
        }
    }
}
