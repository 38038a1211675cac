/*
 * Makes NodeCanvas generic types get built for a fixed list of Unity, primitive and project types,
 * so that ahead-of-time compiled builds contain them. RegisterTypesForAOT calls
 * SpoofNodeCanvasTypes once for each listed type. Each call only creates objects and calls generic
 * Blackboard methods, and it throws every result away.
 */
using System;
using UnityEngine;
using NodeCanvas.Framework;
using NodeCanvas.Tasks.Actions;
using NodeCanvas.Tasks.Conditions;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Model;

public class AOTHelper : MonoBehaviour
{
    /// <summary>
    /// When T is Rect, for example, this method uses Variable&lt;Rect&gt;,
    /// CheckVariable&lt;Rect&gt;, SetVariable&lt;Rect&gt; and Blackboard.GetVariable&lt;Rect&gt;. A
    /// new blackboard value type is supported by adding one more line to the list below.
    /// </summary>
    public static void SpoofNodeCanvasTypes<T>()
    {
        Variable<T> v = new Variable<T>();
        CheckVariable<T> cv = new CheckVariable<T>();
        SetVariable<T> sv = new SetVariable<T>();

        Blackboard bb = new Blackboard();
        bb.AddVariable("", typeof(T));
        bb.GetVariable<T>("");
        bb.GetValue<T>("");
    }

    // this needs to be called in awake of a runtime game object or else no good
    public static void RegisterTypesForAOT()
    {
		// NodeCanvasManagement AOT requirements
		SpoofNodeCanvasTypes<Vector3>();
        SpoofNodeCanvasTypes<Single>();
        SpoofNodeCanvasTypes<Boolean>();
        SpoofNodeCanvasTypes<Int32>();
        SpoofNodeCanvasTypes<String>();
        SpoofNodeCanvasTypes<Rect>();
        SpoofNodeCanvasTypes<Keyframe>();
        SpoofNodeCanvasTypes<AnimationCurve>();
        SpoofNodeCanvasTypes<TransitionManager>();
        SpoofNodeCanvasTypes<UISceneArgs>();
        SpoofNodeCanvasTypes<UIScreenArgs>();
        SpoofNodeCanvasTypes<Belvevik.Kotr.Services.Tutorial.TutorialManager>();
        SpoofNodeCanvasTypes<Belvevik.StateManager.Manager.UIStateManager>();
        SpoofNodeCanvasTypes<LoginReportData>();
    }
}
