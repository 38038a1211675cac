// Stand-in for the Unity engine's audio (not the real engine): no sound is made; sources keep clip, volume and playing state.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get { return 0f; } }
        public int samples { get { return 0; } }
        public int channels { get { return 1; } }
        public int frequency { get { return 44100; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip _clip;
        [SerializeField] float _volume = 1f;
        [SerializeField] float _pitch = 1f;
        [SerializeField] bool _loop;
        [SerializeField] bool _mute;
        [SerializeField] bool _playOnAwake = true;
        bool _playing;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public float pitch { get { return _pitch; } set { _pitch = value; } }
        public bool loop { get { return _loop; } set { _loop = value; } }
        public bool mute { get { return _mute; } set { _mute = value; } }
        public bool playOnAwake { get { return _playOnAwake; } set { _playOnAwake = value; } }
        public float time { get; set; }

        // A clip of no length ends at once unless it loops.
        public bool isPlaying { get { return _playing && _clip != null && (_loop || _clip.length > 0f); } }

        public void Play() { _playing = true; time = 0f; }

        public void Play(ulong delay) { Play(); }

        public void PlayDelayed(float delay) { Play(); }

        public void Stop() { _playing = false; time = 0f; }

        public void Pause() { _playing = false; }

        public void PlayOneShot(AudioClip clip) { }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
