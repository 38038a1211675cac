using UnityEngine;

/// <summary>
/// Simple particle scaler for use with our Android particles since they don't need to use the FX Shader
/// </summary>
public class ParticleScaler : MonoBehaviour
{
	public float _speed;
	public float _size;

	public float _scale;

	/// <summary>
	/// Holds at most 100 particles. Any beyond that are not fetched or rescaled.
	/// </summary>
	private ParticleSystem.Particle[] particles = new ParticleSystem.Particle[100];

	void LateUpdate ()
	{
		int count = GetComponent<ParticleSystem>().GetParticles(particles);
		// Size and speed follow the parent's world scale, with 700 as the multiplier.
		_scale = transform.parent.lossyScale.x * 700f;
		
		for (int i = 0; i < count; ++i)
		{
		    particles[i].size = _scale * _size;
            // Only particles younger than 0.05 s get a random rotation, so each one keeps the
            // rotation it was given at spawn.
            if (particles[i].startLifetime - particles[i].lifetime < 0.05f)
            {
                particles[i].rotation = Random.Range(0f, 360f);
		    }
		    particles[i].velocity = Vector3.forward * _speed * _scale;
		}
		
		GetComponent<ParticleSystem>().SetParticles(particles, count);
	}
}
