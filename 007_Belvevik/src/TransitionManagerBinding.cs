using Belvevik.Kotr.Services;
using NodeCanvas.Framework;
using ParadoxNotion;
using System;
using UnityEngine;

// Re-maps transition manager getters to IL2CPP compatible methods then binds those getters to blackboard
// due to limitations with the Delegate class from unity concept
// http://www.unifycommunity.com/wiki/index.php?title=Delegate
// http://answers.unity3d.com/questions/63330/invokememberreturn-option-on-non-monobehaviours.html
[RequireComponent(typeof(Blackboard))]
public class TransitionManagerBinding : MonoBehaviour
{
    private TransitionManager _transitionManager;
    private Blackboard _bb;

    /// <summary>
    /// Blackboard bindings read these wrapper properties by reflection, so their names must match
    /// the variable names exactly.
    /// </summary>
    public string SceneName
    {
		get
        {
            return _transitionManager.GetCurrentSceneName();
        }
    }

    public bool AdditiveScene
    {
		get
        {
            return _transitionManager.IsCurrentSceneAdditive();
        }
    }
   
    private void Awake()
    {
        SetupIfRequired();
    }
    
    /// <summary>
    /// Lazy and repeatable, because SetupBBBindings can run from another component's Awake before
    /// this Awake has run.
    /// </summary>
    private void SetupIfRequired()
    {
        if (_bb == null)
        {
            _bb = gameObject.GetComponent<Blackboard>();
        }

        // Stays null while ClientSingleton is absent; the getters above would then throw when
        // read.
        if (_transitionManager == null && ClientSingleton.Instance != null)
        {
            _transitionManager = ClientSingleton.Instance.TransitionManager;
        }
    }

    public void SetupBBBindings()
    {
        SetupIfRequired();

        // We have to wait a bit before binding or NodeCanvas gets confused so making this method public as a workaround...
        NotificationsBlackboardSetup.BindToProperty<string>(_bb, "SceneName", typeof(TransitionManagerBinding), gameObject);
        NotificationsBlackboardSetup.BindToProperty<bool>(_bb, "AdditiveScene", typeof(TransitionManagerBinding), gameObject);
    }
}
