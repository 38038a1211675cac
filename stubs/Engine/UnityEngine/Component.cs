// Stand-in for the Unity engine's Component and Behaviour (not the real engine): a part of a GameObject, forwarding to it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each component call is passed on to its GameObject. The component takes that GameObject at
    /// construction from a thread-static slot, and the constructor then clears the slot. Unlike
    /// current Unity, where the renderer, collider, camera and audio shortcuts are obsolete errors,
    /// here they return GetComponent results.
    /// </summary>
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
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }

        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }

        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }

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
