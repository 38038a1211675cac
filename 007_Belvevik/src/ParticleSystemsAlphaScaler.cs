/*
 * Fades every particle system on this object and its children by multiplying each system's
 * recorded start alpha by scalingFactor. Start records the original colours once and applies the
 * factor. Each LateUpdate then does work only when scalingFactor differs from the last applied
 * value. It then rewrites each system's start colour and the colour of its live particles. Toggle
 * flips renderer visibility without touching colours.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemsAlphaScaler : MonoBehaviour
{
	public float scalingFactor = 1.0f;
	public AnimationCurve scaleCurve = new AnimationCurve();

	const int _maxParticles = 100;
	/// <summary>
	/// A factor of zero is replaced by this value, which also hides the renderers.
	/// </summary>
	const float _minScaleFactor = 0.001f;
	struct PSScalingAlphaParamSet
	{
		public GameObject owner;
		public ParticleSystem target;
		public float startLifeTime;
		public Color startColor;
	}
	List<PSScalingAlphaParamSet>    _listOfTargets = new List<PSScalingAlphaParamSet>();
	/// <summary>
	/// Shared buffer, so at most 100 live particles per system are recoloured.
	/// </summary>
	ParticleSystem.Particle[]       _particleArray = new ParticleSystem.Particle[_maxParticles];
	/// <summary>
	/// Starts at 0, which the factor can never equal after the zero check, so the first apply
	/// always runs.
	/// </summary>
	float                           _currentScalingFactor;
	int                             _arraySize;
	int                             _i;
	Particle                        _particle;
	float                           _particleNormalizedTimeProgress;
	float                           _combinedScaleFactor;

	void Setup()
	{
		_listOfTargets.Clear();
		ParticleSystem[] particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem system in particleSystems)
		{
			PSScalingAlphaParamSet tmp = new PSScalingAlphaParamSet();
			tmp.owner = system.gameObject;
			tmp.target = system;
			// Keeping the original makes scaling absolute: alpha 0.8 at factor 0.5 gives 0.4, and
			// factor 1 later restores 0.8.
			tmp.startColor = system.startColor;
			tmp.startLifeTime = system.startLifetime;
			_listOfTargets.Add(tmp);
		}
	}
	void Start()
	{
		Setup();
		ApplySclaingFactor();
	}
	void LateUpdate()
	{
		ApplySclaingFactor();
	}
	void ApplySclaingFactor()
	{
		if (scalingFactor == 0f)
			scalingFactor = _minScaleFactor;

		if (_currentScalingFactor == scalingFactor)
			return;
		
		foreach (PSScalingAlphaParamSet tempSet in _listOfTargets)
		{
			tempSet.target.startColor = new Color(tempSet.startColor.r, tempSet.startColor.g, tempSet.startColor.b, tempSet.startColor.a * scalingFactor);

			_arraySize = tempSet.target.GetParticles(_particleArray);
			for (_i = 0; _i < _arraySize; _i++)
				_particleArray[_i].color = new Color(tempSet.startColor.r, tempSet.startColor.g, tempSet.startColor.b, tempSet.startColor.a * scalingFactor);
			tempSet.target.SetParticles(_particleArray, _arraySize);

			// Only exactly the minimum hides, so 0.002 stays visible.
			if (scalingFactor == _minScaleFactor)
				tempSet.target.renderer.enabled = false;
			else
				tempSet.target.renderer.enabled = true;
		}
		// Later frames return early until the factor changes.
		_currentScalingFactor = scalingFactor;
	}

	/// <summary>
	/// Any later factor change sets renderer visibility again from the factor.
	/// </summary>
	public void Toggle()
	{
		foreach (PSScalingAlphaParamSet tempSet in _listOfTargets)
			tempSet.target.renderer.enabled = !tempSet.target.renderer.enabled;
	}
}
