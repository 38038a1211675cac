using Belvevik.Shared.UI;
using Belvevik.Shared.UI.Widget.API;

/// <summary>
/// Base for widgets whose show and hide run as animations. Subclasses start the tween, call base
/// Show/Hide to raise the started callbacks, and call NotifyShowComplete/NotifyHideComplete when
/// the tween ends.
/// </summary>
public class ShowableWidget : MediatedUi, IShowable
{
    #region Fields

    private OnShowComplete _showMethod = null;
    private OnHideComplete _hideMethod = null;
    private OnShowStarted _showStartedMethod = null;
    private OnHideStarted _hideStartedMethod = null;
    private bool _shown = false;

    #endregion


    #region Properties

    public string Id { get; protected set; }

    /// <summary>
    /// Are currently anim in or out?
    /// </summary>
    public bool InViewTransition { get; protected set; }

    /// <summary>
    /// Is shown?  Won't become true until in view transition is done.
    /// </summary>
    public bool Shown
    {
        get
        {
            // Reads false for the whole show animation, so a caller waiting on Shown sees true
            // only after NotifyShowComplete.
            return (_shown && InViewTransition == false);
        }
        protected set
        {
            _shown = value;
        }
    }

    #endregion

    /// <summary>
    /// Register single method to be called when show complete
    /// </summary>
    /// <param name="showMethod"></param>
    public void RegisterShowCompleteCallback(OnShowComplete showMethod, bool preRemove = true)
    {
        if (showMethod != null)
        {
            if (preRemove)
            {
                // Removing first keeps a repeated registration of the same method from stacking
                // into two calls. Removing a delegate that was never added does nothing.
                _showMethod -= showMethod;
            }

            _showMethod += showMethod;
        }
    }

    /// <summary>
    /// Register single method to be called when hide complete
    /// </summary>
    /// <param name="hideMethod"></param>
    public void RegisterHideCompleteCallback(OnHideComplete hideMethod, bool preRemove = true)
    {
        if (hideMethod != null)
        {
            if (preRemove)
            {
                _hideMethod -= hideMethod;
            }

            _hideMethod += hideMethod;
        }
    }

    /// <summary>
    /// Register single method to be called when show started
    /// </summary>
    /// <param name="showStartedMethod"></param>
    public void RegisterShowStartedCallback(OnShowStarted showStartedMethod, bool preRemove = true)
    {
        if (showStartedMethod != null)
        {
            if (preRemove)
            {
                _showStartedMethod -= showStartedMethod;
            }

            _showStartedMethod += showStartedMethod;
        }
    }

    /// <summary>
    /// Register single method to be called when hide started
    /// </summary>
    /// <param name="hideStartedMethod"></param>
    public void RegisterHideStartedCallback(OnHideStarted hideStartedMethod, bool preRemove = true)
    {
        if (hideStartedMethod != null)
        {
            if (preRemove)
            {
                _hideStartedMethod -= hideStartedMethod;
            }

            _hideStartedMethod += hideStartedMethod;
        }
    }

    #region IShowable

    /// <summary>
    /// Show the widget
    /// </summary>
    public virtual void Show()
    {
        // Start anim animation.  Derviced class should over-ride this method, but then call base
        // Send notification to anyone listening (eg WidgetAssembler or *overlord)
        InViewTransition = true;

        if (_showStartedMethod != null)
        {
            _showStartedMethod(this);
        }
    }

    /// <summary>
    /// Hide the widget
    /// </summary>
    public virtual void Hide()
    {
        // Over-ride this method to start the actual hide maneuver, and then call base
        // Send notification to anyone listening (eg WidgetAssembler or *overlord)
        InViewTransition = true;

        if (_hideStartedMethod != null)
        {
            _hideStartedMethod(this);
        }
    }

    #endregion

    /// <summary>
    /// Listeners run before InViewTransition is cleared, so inside the callback Shown still reads
    /// false.
    /// </summary>
    protected virtual void NotifyShowComplete()
    {
        if (_showMethod != null)
        {
            _showMethod(this);
        }

        InViewTransition = false;
        Shown = true;
    }

    /// <summary>
    /// Once anim has hidden widgets (after delay) and we're done anim stuff, notify.
    /// </summary>
    protected virtual void NotifyHideComplete()
    {
        if (_hideMethod != null)
        {
            _hideMethod(this);
        }

        // Cleared after the callbacks, so a hide listener still sees InViewTransition true.
        InViewTransition = false;
        Shown = false;
    }

    protected override void Awake()
    {
        // Base setup runs before the flags reset, so a reset widget starts hidden and idle.
        base.Awake();
        InViewTransition = false;
        Shown = false;     // initial setting is no end yet.  If it's set, then we're in a reset situation
    }

    /// <summary>
    /// Change Alpha of a specific GameObject (meant for panels and shit - not designed for huge ammounts of these
    /// calls)
    /// </summary>
    /// <param name="targetAlpha"></param>
    /// <param name="methodWhenComplete"></param>
    /// <param name="go"></param>
    /// <param name="duration"></param>
    protected void ChangeAlpha(float targetAlpha, string methodWhenComplete, UnityEngine.GameObject go, float duration = 0.25f)
    {
        // Begin reuses or adds a tween on go. Completion is reported by name to a method on this
        // widget's GameObject, not on go.
        TweenAlpha tweenAlpha = TweenAlpha.Begin(go, duration, targetAlpha);
        tweenAlpha.eventReceiver = this.gameObject;
        tweenAlpha.callWhenFinished = methodWhenComplete;
        tweenAlpha.method = UITweener.Method.EaseInOut;
        tweenAlpha.steeperCurves = true;
    }

    /// <summary>
    /// Change Scale of a specific GameObject (meant for panels and shit - not designed for huge ammounts of these
    /// calls)
    /// </summary>
    /// <param name="targetScale"></param>
    /// <param name="methodWhenComplete"></param>
    /// <param name="go"></param>
    /// <param name="duration"></param>
    protected void ChangeScale(UnityEngine.Vector3 targetScale, string methodWhenComplete, UnityEngine.GameObject go, float duration = 0.25f)
    {
        TweenScale tweenScale = TweenScale.Begin(go, duration, targetScale);
        tweenScale.eventReceiver = this.gameObject;
        tweenScale.callWhenFinished = methodWhenComplete;
        tweenScale.method = UITweener.Method.EaseInOut;
        tweenScale.steeperCurves = true;
    }

    /// <summary>
    /// Change Position of a specific GameObject (meant for panels and shit - not designed for huge ammounts of these
    /// calls)
    /// </summary>
    /// <param name="targetPosition"></param>
    /// <param name="methodWhenComplete"></param>
    /// <param name="go"></param>
    protected void ChangePosition(UnityEngine.Vector3 targetPosition, string methodWhenComplete, UnityEngine.GameObject go, float duration = 0.25f)
    {
        TweenPosition tweenPos = TweenPosition.Begin(go, duration, targetPosition);
        tweenPos.eventReceiver = this.gameObject;
        tweenPos.steeperCurves = true;
        tweenPos.callWhenFinished = methodWhenComplete;
        tweenPos.method = UITweener.Method.EaseInOut;
    }

    /// <summary>
    /// For Devs only
    /// </summary>
    protected void PopupNotFinishedDialog()
    {
        Belvevik.Shared.Utility.Utilities.ShowAlert(Alert.AlertType.confirmOnly, "Feature Unfinished", "Not testable");
    }

    /// <summary>
    /// Group completion ignores which group finished, so a widget with several groups notifies once
    /// per group.
    /// </summary>
    protected void OnShowGroupComplete(UnityEngine.MonoBehaviour group)
    {
        NotifyShowComplete();
    }

    protected void OnHideGroupComplete(UnityEngine.MonoBehaviour group)
    {
        NotifyHideComplete();
    }
}
