/*
 * Feeds particle data from two scene ParticleSystems into static buffers on the kingdom-shield and
 * tower-fire tile classes. Start sizes each buffer to its system's maxParticles. Every frame,
 * Update copies the live particles in and recolors them by age, and also resizes the fire
 * particles. The results stay in the buffers and are not written back to the systems.
 */
using UnityEngine;

public class ParticleCache : MonoBehaviour
{
	[SerializeField]
	private UIAtlas _atlas;

	[SerializeField]
	private ParticleSystem _kingdomShieldPS;
	[SerializeField]
	private Gradient _kingdomShieldGradient;
	[SerializeField]
	private string _spriteName;

	[SerializeField]
	private ParticleSystem _towerFirePS;
	[SerializeField]
	private Gradient _towerFireGradient;
	[SerializeField]
	private AnimationCurve _towerFireSize;
	[SerializeField]
	private string _towerFireSpriteName;

	// Use this for initialization
	void Start ()
	{
		// Must run before the first Update, which reads these static fields.
		DigitKingdomTile.ShieldParticleSystem = new DigitBaseTile.TileParticleSystem(_kingdomShieldPS.maxParticles, _spriteName, _atlas);
		DigitTowerTile.FireParticleSystem = new DigitBaseTile.TileParticleSystem(_towerFirePS.maxParticles, _towerFireSpriteName, _atlas);
	}

	// Update is called once per frame
	void Update ()
	{
		// SHIELDS
		DigitKingdomTile.ShieldParticleSystem.ParticleCount = _kingdomShieldPS.GetParticles(DigitKingdomTile.ShieldParticleSystem.Particles);
		for(int i = 0; i < DigitKingdomTile.ShieldParticleSystem.Particles.Length; i++)
		{
			ParticleSystem.Particle p = DigitKingdomTile.ShieldParticleSystem.Particles[i];
			// The age fraction runs from 0 at birth to 1 at death, since lifetime is the time
			// left; for example, startLifetime 2 and lifetime 1.5 give 0.25.
			p.color = _kingdomShieldGradient.Evaluate((p.startLifetime - p.lifetime) / p.startLifetime); // 0 - 1
			DigitKingdomTile.ShieldParticleSystem.Particles[i] = p;
		}

		// TOWERS
		DigitTowerTile.FireParticleSystem.ParticleCount = _towerFirePS.GetParticles(DigitTowerTile.FireParticleSystem.Particles);
		for(int i = 0; i < DigitTowerTile.FireParticleSystem.Particles.Length; i++)
		{
			ParticleSystem.Particle p = DigitTowerTile.FireParticleSystem.Particles[i];
			// Size comes fresh from GetParticles each frame, so the curve scales the system's own
			// size rather than compounding.
			p.size = p.size * _towerFireSize.Evaluate((p.startLifetime - p.lifetime) / p.startLifetime); // 0 - 1
			p.color = _towerFireGradient.Evaluate((p.startLifetime - p.lifetime) / p.startLifetime); // 0 - 1
			DigitTowerTile.FireParticleSystem.Particles[i] = p;
		}
	}
}
