// Stand-in for the Unity engine's particle systems (not the real engine): no particles are simulated; settings and playing state are kept.
namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
            public float size { get; set; }
            public float rotation { get; set; }
            public Color32 color { get; set; }
        }

        [SerializeField] Color _startColor = Color.white;
        [SerializeField] float _startSize = 1f;
        [SerializeField] float _startSpeed = 5f;
        [SerializeField] float _startLifetime = 5f;
        [SerializeField] float _emissionRate = 10f;
        [SerializeField] bool _enableEmission = true;
        [SerializeField] int _maxParticles = 1000;
        [SerializeField] bool _loop = true;
        [SerializeField] float _playbackSpeed = 1f;
        bool _playing;
        bool _paused;

        public Color startColor { get { return _startColor; } set { _startColor = value; } }
        public float startSize { get { return _startSize; } set { _startSize = value; } }
        public float startSpeed { get { return _startSpeed; } set { _startSpeed = value; } }
        public float startLifetime { get { return _startLifetime; } set { _startLifetime = value; } }
        public float emissionRate { get { return _emissionRate; } set { _emissionRate = value; } }
        public bool enableEmission { get { return _enableEmission; } set { _enableEmission = value; } }
        public int maxParticles { get { return _maxParticles; } set { _maxParticles = value; } }
        public bool loop { get { return _loop; } set { _loop = value; } }
        public float playbackSpeed { get { return _playbackSpeed; } set { _playbackSpeed = value; } }
        public ParticleSystemSimulationSpace simulationSpace { get; set; }
        public float duration { get { return 5f; } }
        public float time { get; set; }
        public int particleCount { get { return 0; } }
        public bool isPlaying { get { return _playing; } }
        public bool isPaused { get { return _paused; } }
        public bool isStopped { get { return !_playing && !_paused; } }

        public void Play() { _playing = true; _paused = false; }
        public void Play(bool withChildren) { Play(); }
        public void Stop() { _playing = false; _paused = false; }
        public void Stop(bool withChildren) { Stop(); }
        public void Pause() { _playing = false; _paused = true; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public struct Particle
    {
        public Vector3 position { get; set; }
        public Vector3 velocity { get; set; }
        public float energy { get; set; }
        public float startEnergy { get; set; }
        public float size { get; set; }
        public float rotation { get; set; }
        public Color color { get; set; }
    }

    public class ParticleEmitter : Component
    {
        [SerializeField] bool _emit = true;

        public bool emit { get { return _emit; } set { _emit = value; } }
        public bool enabled { get; set; } = true;
        public float minSize { get; set; }
        public float maxSize { get; set; }
        public float minEnergy { get; set; }
        public float maxEnergy { get; set; }
        public float minEmission { get; set; }
        public float maxEmission { get; set; }
        public Particle[] particles { get; set; } = new Particle[0];
        public int particleCount { get { return particles.Length; } }

        public void Emit() { }
        public void Emit(int count) { }
        public void ClearParticles() { particles = new Particle[0]; }
    }
}
