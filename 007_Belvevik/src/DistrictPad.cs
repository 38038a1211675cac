/*
 * Drives a district pad's light and two layers of ParticleFollowLine trails toward on or off
 * states, once per frame. DistrictEnabled controls the main trails and the pad light. KeepEnabled
 * controls the second layer, which only grows while the district is enabled and every non-null
 * main trail has reached its maximum. Particle counts move by fixed amounts per frame
 * (particleSpawnSpeed up, particleSpawnFadeOutSpeed down), while the light fades by time.
 */
using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using System.Collections.Generic;

public class DistrictPad : MonoBehaviour 
{

	[SerializeField] private UISprite _armyPad;
	[SerializeField] private UISprite _pad;
	[SerializeField] private UISprite _padLight;
	[SerializeField] private List<ParticleFollowLine> _particleAnimator;
	[SerializeField] private List<ParticleFollowLine> _keepParticleAnimator;
	float fadespeed = 4f;
	float _targetAlpha = 0;
	float _targetKeepAlpha = 0;
	bool _districtMaxedOut = false;
	public int particleSpawnSpeed = 4;
	public int particleSpawnFadeOutSpeed = 4;
	
	void Update()
	{
		if(_targetAlpha == 1f)
		{
			// Starts true and is ANDed with each non-null trail after that trail has been
			// incremented. With a speed of 4, a trail at 6/10 reaches 10/10 and still passes this
			// frame, while one at 3/10 only reaches 7 and makes it false. Null entries are
			// skipped.
			_districtMaxedOut = true;
			foreach(ParticleFollowLine p in _particleAnimator)
			{
				if (p != null)
				{
					p.numParticles = Mathf.Clamp(p.numParticles+ particleSpawnSpeed, 0, p.maxParticlesNeeded);
					_districtMaxedOut = (_districtMaxedOut && p.numParticles == p.maxParticlesNeeded); // so we can determine if we should bother having a second layer of particles
				}
			}
			
			_padLight.alpha = Mathf.Min(_padLight.alpha + Time.deltaTime * fadespeed, 1f);
		}
		else
		{
			_districtMaxedOut = false;
			foreach(ParticleFollowLine p in _particleAnimator)
			{
				if (p != null)
					p.numParticles = Mathf.Clamp(p.numParticles - particleSpawnFadeOutSpeed, 0, p.maxParticlesNeeded);
			}
			
			_padLight.alpha = Mathf.Max(_padLight.alpha - Time.deltaTime * fadespeed, 0f);
		}
		
		// The keep layer grows only when all three conditions hold; otherwise it drains, even if
		// it is enabled.
		if(_targetKeepAlpha == 1f && _targetAlpha == 1f && _districtMaxedOut)
		{
			foreach(ParticleFollowLine p in _keepParticleAnimator)
			{
				if (p != null)
					p.numParticles = Mathf.Clamp(p.numParticles+ particleSpawnSpeed, 0, p.maxParticlesNeeded);
			}
		}
		else
		{
			foreach(ParticleFollowLine p in _keepParticleAnimator)
			{
				if (p != null)
					p.numParticles = Mathf.Clamp(p.numParticles- particleSpawnFadeOutSpeed, 0, p.maxParticlesNeeded);
			}
		}
	}

	/// <summary>
	/// Clears particles and light at once but leaves the targets unchanged, so if DistrictEnabled
	/// is still true the next Update starts regrowing them.
	/// </summary>
	public void ForceInactive()
	{
		if (_particleAnimator != null)
		{
			foreach (ParticleFollowLine p in _particleAnimator)
			{
				if (p != null)
					p.ClearParticles();
			}
		}
		if (_keepParticleAnimator != null)
		{
			foreach (ParticleFollowLine p in _keepParticleAnimator)
			{
				if (p != null)
					p.ClearParticles();
			}
		}
		_padLight.alpha = 0;
	}

	public bool DistrictEnabled
	{
		get
		{
			// Reports the requested state, not whether the fade or the particles have finished.
			return _targetAlpha == 1f;
		}
		set
		{
			_targetAlpha = value ? 1f : 0f;
		}
	}
	
	public bool KeepEnabled
	{
		set
		{
			_targetKeepAlpha = value ? 1f : 0f;
		}		
		
	}
}
