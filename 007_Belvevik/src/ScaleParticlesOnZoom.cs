/*
 * Keeps a reference to the ParticleSystemsScaler on the same object, which the attribute requires,
 * and UpdateScale writes a scale value into that scaler's scalingFactor. OnEnable and OnDisable
 * call the AddDelegates and RemoveDelegates pair.
 */
using UnityEngine;
using Belvevik.Lumberjack;
using Belvevik.Kotr.Events;

[RequireComponent( typeof( ParticleSystemsScaler ) )]
public class ScaleParticlesOnZoom : MonoBehaviour 
{
	private ParticleSystemsScaler scalingComponent;
	
    void Start()
    {
        GetScalerComponentReference();
    }

    void OnAwake()
    {
        GetScalerComponentReference();
    }
    
    void GetScalerComponentReference()
    {
	    // The lookup runs only while the field is null. A failed lookup logs an error and leaves
	    // the field null, so a later call tries again.
	    if( null == scalingComponent )
	    {
		    scalingComponent = GetComponent< ParticleSystemsScaler >();
		    if( !scalingComponent )
		    {
		        Logger.LogUi( LogLevel.ERROR,  "Error from ParticlesGlobalScaleListener: ParticleSystemsScaler component not found on: " + gameObject.name.ToString() );
		        return;
		    }
	    }
    }
    
    void OnEnable()
    {
        AddDelegates();
    }
    
    void OnDisable()
    {
        RemoveDelegates();
    }
    
    void AddDelegates()
    {
    }
    
    void RemoveDelegates()
    {
    }

    void UpdateScale( float scaleAsPercentage )
    {
        // The value passes straight through; the scaler maps it through its curve on its next
        // LateUpdate. This line uses scalingComponent directly, so the earlier lookup must have
        // succeeded.
        scalingComponent.scalingFactor = scaleAsPercentage;
    }
}
