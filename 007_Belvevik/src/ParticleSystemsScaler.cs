/*
 * Scales every child particle system by a factor mapped through a curve. Start records each
 * system's original start size, speed and lifetime once. LateUpdate acts only when scalingFactor
 * has changed since the last applied value. It then sets the systems' start values from those
 * originals and rewrites the live particles' size, lifetime and speed. Because the originals are
 * captured only once, repeated changes never compound on each other.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Lumberjack;

public class ParticleSystemsScaler : MonoBehaviour 
{
    /// <summary>
    /// A snapshot of one particle system taken at Setup; scaling always multiplies these stored
    /// values, never the system's current ones.
    /// </summary>
    private struct PSScalingParamSet
    {
        public GameObject owner;
        public ParticleSystem target;
        
        public Vector3 localScale;
        public Vector3 localPosition;
        
        public float startSpeed;
        public float startSize;
        public float startLifeTime;
    }
    
	/// <summary>
	/// This is the input to scaleCurve, not the final multiplier; a value of 0 is replaced with
	/// 0.001.
	/// </summary>
	public float scalingFactor = 1f;
	
	public AnimationCurve scaleCurve = new AnimationCurve();

	/// <summary>
	/// Holds the last factor applied. It starts at 0, and scalingFactor can never be 0 at the
	/// comparison, so the first LateUpdate always applies.
	/// </summary>
	private float _currentScalingFactor = 0;

    private List< PSScalingParamSet > _listOfTargets = new List< PSScalingParamSet >();
	
    private const int _maxParticles = 100;
    private int _arraySize;
    /// <summary>
    /// A shared buffer, so each pass reads and writes back at most 100 particles per system.
    /// </summary>
    private ParticleSystem.Particle[] _particleArray = new ParticleSystem.Particle[ _maxParticles ];
    private int _i;
    private Particle _particle;
    private float _particleNormalizedTimeProgress;
    private float _combinedScaleFactor;
    
    private void Setup()
	{
        // Clearing the list first lets Setup run again without adding duplicate entries.
        _listOfTargets.Clear();
        var particleSystems = gameObject.GetComponentsInChildren< ParticleSystem >();
        foreach(ParticleSystem ps in particleSystems)
        {
            PSScalingParamSet paramSet;
            paramSet = new PSScalingParamSet();
            paramSet.owner = ps.gameObject;
            paramSet.target = ps;
            paramSet.localPosition = ps.transform.localPosition;
            paramSet.startSpeed = ps.startSpeed;
            paramSet.startSize = ps.startSize;
            paramSet.startLifeTime = ps.startLifetime;
            paramSet.localScale = ps.transform.localScale;

            _listOfTargets.Add( paramSet );
        }
    }
    

    private void Start () 
	{
        Setup();
    }
    
    private void LateUpdate () 
	{
		ApplyScalingFactor();
    }
    
    private void ApplyScalingFactor()
    {
		// A zero factor becomes 0.001 before the comparison, so the curve is evaluated at 0.001
		// instead of at 0.
		if(scalingFactor == 0f)
		{
			scalingFactor = 0.001f;
		}

		// The float comparison is exact, so any change, however small, triggers a full rewrite of
		// every system.
		if(this._currentScalingFactor == scalingFactor)
		{
			return;
		}
		
		this._combinedScaleFactor = scaleCurve.Evaluate( scalingFactor );
        // manipulate target particles with scaling factors
        foreach( PSScalingParamSet paramSet in _listOfTargets )
        {
            paramSet.target.startSize = paramSet.startSize * _combinedScaleFactor;
            paramSet.target.startSpeed = paramSet.startSpeed * _combinedScaleFactor;

            _arraySize = paramSet.target.GetParticles( _particleArray );
            for( _i = 0; _i < _arraySize; _i++ )
            {
                //set size based on normalized particle lifetime progress
                //e.g. 99 percent through lifetime = full target size
                //     50 percent through lifetime = half target size
                //     etc
                _particleNormalizedTimeProgress = 1 - (_particleArray[ _i ].lifetime / _particleArray[ _i ].startLifetime);
                // Here lifetime is the particle's remaining life. For example, with 3 of a
                // startLifetime of 4 remaining, progress is 0.25, so size is 0.25 × the original
                // startSize × the multiplier.
                _particleArray[ _i ].size = _particleNormalizedTimeProgress * paramSet.startSize * _combinedScaleFactor;
                _particleArray[ _i ].startLifetime = paramSet.startLifeTime * _combinedScaleFactor;
                // scale based on velocity magnitude
				_particleArray[ _i ].velocity = _particleArray[ _i ].velocity.normalized * paramSet.startSpeed * _combinedScaleFactor;
            }
            // Only the _arraySize particles that were read are written back.
            paramSet.target.SetParticles( _particleArray, _arraySize );
        }

		// This is recorded last, so later frames skip all the work until scalingFactor changes
		// again.
		this._currentScalingFactor = scalingFactor;
    }
}
