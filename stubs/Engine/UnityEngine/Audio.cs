// Stand-in for the Unity engine's audio (not the real engine): no sound is made; sources keep the clip, volume and other settings set on them.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip _clip;
        [SerializeField] float _volume = 1f;
        [SerializeField] float _pitch = 1f;
        [SerializeField] bool _loop;
        [SerializeField] bool _mute;

        public AudioClip clip { get { return _clip; } set { _clip = value; } }
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public float pitch { get { return _pitch; } set { _pitch = value; } }
        public bool loop { get { return _loop; } set { _loop = value; } }
        public bool mute { get { return _mute; } set { _mute = value; } }
        public float time { get; set; }

        public void Play() { }

        public void Stop() { }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
