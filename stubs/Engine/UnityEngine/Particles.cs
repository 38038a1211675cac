// Stand-in for the Unity engine's particle systems (not the real engine): no particles are simulated; the settings set on them are kept.
namespace UnityEngine
{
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
        [SerializeField] bool _enableEmission = true;
        [SerializeField] int _maxParticles = 1000;

        public Color startColor { get { return _startColor; } set { _startColor = value; } }
        public float startSize { get { return _startSize; } set { _startSize = value; } }
        public float startSpeed { get { return _startSpeed; } set { _startSpeed = value; } }
        public float startLifetime { get { return _startLifetime; } set { _startLifetime = value; } }
        public bool enableEmission { get { return _enableEmission; } set { _enableEmission = value; } }
        public int maxParticles { get { return _maxParticles; } set { _maxParticles = value; } }

        public void Clear() { }
        /// <summary>
        /// This always gives 0 and leaves the array untouched, while Unity copies the live
        /// particles into it and returns how many it copied.
        /// </summary>
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public struct Particle
    {
        public Vector3 position { get; set; }
        public float energy { get; set; }
        public float startEnergy { get; set; }
        public float size { get; set; }
    }

    public class ParticleEmitter : Component
    {
        public Particle[] particles { get; set; } = new Particle[0];

        /// <summary>
        /// This emits nothing, so particles keeps whatever was set, while Unity adds count new
        /// particles.
        /// </summary>
        public void Emit(int count) { }
        public void ClearParticles() { particles = new Particle[0]; }
    }
}
