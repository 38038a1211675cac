/*
 * Declares the blackboard variables that the notification graphs read, then asks the three binder
 * components to bind some of them to live getters. Awake adds each variable only if it is absent,
 * so values already on the blackboard survive. Awake must finish adding variables before the
 * binders run, because BindToProperty gives up with an error when a variable is missing.
 * ExecuteInEditMode makes Awake run in the editor as well.
 */
using Belvevik.Kotr.Model;
using Belvevik.Lumberjack;
using NodeCanvas.Framework;
using ParadoxNotion;
using System;
using System.Reflection;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

/// <summary>
/// RequireComponent makes Unity add the blackboard and the binders alongside this component, which
/// is why the GetComponent results in Awake are used without null checks.
/// </summary>
[RequireComponent(typeof(UIStateManagerBinding))]
[ExecuteInEditMode]
[RequireComponent(typeof(Blackboard))]
[RequireComponent(typeof(TransitionManagerBinding))]
[RequireComponent(typeof(TutorialManagerBinding))]
public class NotificationsBlackboardSetup : MonoBehaviour
{
    private Blackboard _bb;
    private UIStateManagerBinding _uismBinder;
    private TransitionManagerBinding _transitionBinder;
    private TutorialManagerBinding _tutorialBinder;

    void Awake()
    {
        _bb = gameObject.GetComponent<Blackboard>();

        // ShowNotificationsUtils reads Notification and writes UIScreenArgs under these same
        // names.
        AddVariableIfNotExists(_bb, "Notification", typeof(Notification));
        AddVariableIfNotExists(_bb, "NotificationId", typeof(string));
        AddVariableIfNotExists(_bb, "GameNewsViewed", typeof(bool));
        AddVariableIfNotExists(_bb, "LoginReportViewed", typeof(bool));
        AddVariableIfNotExists(_bb, "LoginReportData", typeof(LoginReportData));
        AddVariableIfNotExists(_bb, "BattleReportInc", typeof(int));
        AddVariableIfNotExists(_bb, "NotificationHandled", typeof(bool));

        AddVariableIfNotExists(_bb, "UIStateManager", typeof(Belvevik.StateManager.Manager.UIStateManager));
        AddVariableIfNotExists(_bb, "UIStackCount", typeof(int));
        AddVariableIfNotExists(_bb, "UITopmostResourceId", typeof(string));
        AddVariableIfNotExists(_bb, "UIIsProcessingNotification", typeof(bool));
        AddVariableIfNotExists(_bb, "UIScreenArgs", typeof(UIScreenArgs));

        // The bool and int tutorial names here, and SceneName and AdditiveScene below, match
        // properties on TutorialManagerBinding and TransitionManagerBinding, which bind them at
        // the end of this method.
        AddVariableIfNotExists(_bb, "TutorialManager", typeof(Belvevik.Kotr.Services.Tutorial.TutorialManager));
        AddVariableIfNotExists(_bb, "TutorialComplete", typeof(bool));
        AddVariableIfNotExists(_bb, "TutorialDoneInThisSession", typeof(bool));
        AddVariableIfNotExists(_bb, "FirstTutorialTickDone", typeof(bool));
        AddVariableIfNotExists(_bb, "TutorialServerState", typeof(int));

        AddVariableIfNotExists(_bb, "TransitionManager", typeof(Belvevik.Kotr.Services.TransitionManager));
        AddVariableIfNotExists(_bb, "SceneName", typeof(string));
        AddVariableIfNotExists(_bb, "AdditiveScene", typeof(bool));

        // Binding runs only after every variable above exists. Reordering these steps would make
        // BindToProperty log missing-variable errors.
        _uismBinder = gameObject.GetComponent<UIStateManagerBinding>();
        _uismBinder.SetupBBBindings();

        _transitionBinder = gameObject.GetComponent<TransitionManagerBinding>();
        _transitionBinder.SetupBBBindings();

        _tutorialBinder = gameObject.GetComponent<TutorialManagerBinding>();
        _tutorialBinder.SetupBBBindings();
    }

    /// <summary>
    /// A null blackboard is ignored. A variable already found under this name and type is left
    /// untouched, so running Awake again does not reset its value.
    /// </summary>
    public static void AddVariableIfNotExists(Blackboard bb, string name, Type type)
    {
        if (bb == null)
        {
            return;
        }

        var v = bb.GetVariable(name, type);

        if (v == null)
        {
            bb.AddVariable(name, type);
        }
    }

    /// <summary>
    /// varName must name both the property on type and the blackboard variable, and T must match
    /// the variable's type. For example, BindToProperty&lt;bool&gt;(bb, "TutorialComplete",
    /// typeof(TutorialManagerBinding), go) links that variable to the getter on go. Each failed
    /// lookup logs an error and returns without binding.
    /// </summary>
    public static void BindToProperty<T>(Blackboard bb, string varName, Type type, GameObject go)
    {
        if (bb == null)
        {
            return;
        }

        PropertyInfo pi = ReflectionTools.RTGetProperty(type, varName);

        if (pi == null)
        {
            Logger.LogUi(LogLevel.ERROR, "NotificationsBlackboardSetup::BindToProperty() Could not find property " + varName + " on type " + type.ToString());
            return;
        }

        Variable v = bb.GetVariable<T>(varName);

        if (v == null)
        {
            Logger.LogUi(LogLevel.ERROR, "NotificationsBlackboardSetup::BindToProperty() Could not find variable " + varName + " on blackboard " + bb.ToString());
            return;
        }

        v.BindProperty(pi, go);
    }
}
