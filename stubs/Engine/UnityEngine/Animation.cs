// Stand-in for the Unity engine's Animator and Animation (not the real engine): nothing animates (no clip has any length); the parameters and states a caller sets are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal AnimationState(string name) { this.name = name; }

        public string name { get; private set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!_states.TryGetValue(name, out s)) { s = new AnimationState(name); _states[name] = s; }
                return s;
            }
        }

        // No clip has any length here, so a played animation has ended at once.
        public bool isPlaying { get { return false; } }

        // A blank Animation has no default clip to play.
        public bool Play() { return false; }

        public bool Play(string animation)
        {
            if (animation == null) return false;
            this[animation].enabled = true;
            return true;
        }

        public void Rewind() { foreach (AnimationState s in _states.Values) s.time = 0f; }

        public void Sample() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _parameters = new Dictionary<string, bool>();
        string _state;

        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public void SetTrigger(string name) { _parameters[name] = true; }

        public void Play(string stateName) { _state = stateName; }
    }
}
