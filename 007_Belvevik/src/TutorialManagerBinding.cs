/*
 * Exposes TutorialManager state as properties on this component and binds four blackboard
 * variables to them through NotificationsBlackboardSetup.BindToProperty. After binding, blackboard
 * reads of those variables go through these getters. NotificationsBlackboardSetup.Awake adds the
 * variables before calling SetupBBBindings.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Services.Tutorial;
using NodeCanvas.Framework;
using ParadoxNotion;
using System;
using UnityEngine;

// Re-maps tutorial getters to IL2CPP compatible methods then binds those getters to blackboard
// due to limitations with the Delegate class from unity concept
// http://www.unifycommunity.com/wiki/index.php?title=Delegate
// http://answers.unity3d.com/questions/63330/invokememberreturn-option-on-non-monobehaviours.html
[RequireComponent(typeof(Blackboard))]
public class TutorialManagerBinding : MonoBehaviour
{
    /// <summary>
    /// Fetched from ClientSingleton by SetupIfRequired. Every getter below reads through it, so it
    /// must be set before the blackboard reads them.
    /// </summary>
    private TutorialManager _tutorialManager;
    private Blackboard _bb;

    public bool TutorialComplete
    {
		get
        {
            return _tutorialManager.TutorialComplete;
        }
    }

    public bool TutorialDoneInThisSession
    {
		get
        {
            return _tutorialManager.TutorialDoneInThisSession;
        }
    }

    public bool FirstTutorialTickDone
    {
		get
        {
            return _tutorialManager.FirstTutorialTickDone;
        }
    }

    /// <summary>
    /// Exposed under the blackboard name TutorialServerState while reading TutorialState.
    /// </summary>
    public int TutorialServerState
    {
        get
        {
            return _tutorialManager.TutorialState;
        }
    }

    
    private void Awake()
    {
        SetupIfRequired();
    }

    
    /// <summary>
    /// Only fills what is still missing, so Awake and SetupBBBindings can both call it in either
    /// order. If ClientSingleton.Instance is null, the manager stays null until a later call.
    /// </summary>
    private void SetupIfRequired()
    {
        if (_bb == null)
        {
            _bb = gameObject.GetComponent<Blackboard>();
        }

        if (_tutorialManager == null && ClientSingleton.Instance != null)
        {
            _tutorialManager = ClientSingleton.Instance.TutorialManager;
        }
    }

    /// <summary>
    /// Each string must equal both a property on this class and an existing blackboard variable.
    /// The type argument must match that variable's type.
    /// </summary>
    public void SetupBBBindings()
    {
        SetupIfRequired();

        NotificationsBlackboardSetup.BindToProperty<bool>(_bb, "TutorialComplete", typeof(TutorialManagerBinding), gameObject);;
        NotificationsBlackboardSetup.BindToProperty<bool>(_bb, "FirstTutorialTickDone", typeof(TutorialManagerBinding), gameObject);
        NotificationsBlackboardSetup.BindToProperty<bool>(_bb, "TutorialDoneInThisSession", typeof(TutorialManagerBinding), gameObject);
        NotificationsBlackboardSetup.BindToProperty<int>(_bb, "TutorialServerState", typeof(TutorialManagerBinding), gameObject);
    }
}
