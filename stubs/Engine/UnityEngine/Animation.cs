// Stand-in for the Unity engine's Animator and Animation (not the real engine): nothing animates; the parameters and states a caller sets are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public class RuntimeAnimatorController : Object { }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        internal AnimationState(string name) { this.name = name; }

        public string name { get; private set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        [SerializeField] AnimationClip _clip;
        string _playing;

        public AnimationClip clip { get { return _clip; } set { _clip = value; } }
        public WrapMode wrapMode { get; set; }
        public bool playAutomatically { get; set; } = true;

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!_states.TryGetValue(name, out s)) { s = new AnimationState(name); _states[name] = s; }
                return s;
            }
        }

        public bool isPlaying { get { return _playing != null; } }

        public bool IsPlaying(string name) { return _playing == name; }

        public bool Play() { return Play(_clip != null ? _clip.name : null); }

        public bool Play(string animation)
        {
            if (animation == null) return false;
            _playing = animation;
            this[animation].enabled = true;
            return true;
        }

        public void CrossFade(string animation) { Play(animation); }

        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Stop() { _playing = null; }

        public void Stop(string name) { if (_playing == name) _playing = null; }

        public void Rewind() { foreach (AnimationState s in _states.Values) s.time = 0f; }

        public void Rewind(string name) { this[name].time = 0f; }

        public void Sample() { }
    }

    public struct AnimatorStateInfo
    {
        internal int _nameHash;
        internal float _normalizedTime;

        public float normalizedTime { get { return _normalizedTime; } }
        public int nameHash { get { return _nameHash; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == _nameHash; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> _parameters = new Dictionary<int, object>();
        int _state;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

        T Get<T>(int id)
        {
            object v;
            return _parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T);
        }

        public void SetBool(string name, bool value) { _parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { _parameters[id] = value; }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetFloat(string name, float value) { _parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { _parameters[id] = value; }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetInteger(string name, int value) { _parameters[StringToHash(name)] = value; }
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
        public void SetTrigger(string name) { _parameters[StringToHash(name)] = true; }
        public void ResetTrigger(string name) { _parameters[StringToHash(name)] = false; }

        public void Play(string stateName) { _state = StringToHash(stateName); }

        public void Play(string stateName, int layer) { Play(stateName); }

        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { _nameHash = _state };
        }
    }
}
