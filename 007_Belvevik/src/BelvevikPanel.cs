/*
 * Base for panels that close from a close button and show or hide with a two-step scale animation.
 * Show grows the panel to ScaleAnimMaxScale over 95% of ScaleAnimDuration, then
 * ShowScaleUpComplete settles it at unit scale over the last 5% before NotifyShowComplete. Hide
 * reverses the timing: a 5% bump to the same scale, then a 95% shrink to a thousandth, then
 * NotifyHideComplete. Each step names its follow-up method by string through ChangeScale.
 */
using Belvevik.Lumberjack;
using System;
using UnityEngine;

public abstract class BelvevikPanel : ShowableWidget
{
    #region public properties
    public UIImageButton   _closeButton;
    #endregion

    #region protected properties
    protected Vector3 ScaleAnimMaxScale { get; set; }
    protected float ScaleAnimDuration { get; set; }
    #endregion

    protected override void Awake()
    {
        base.Awake();
        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
        // With the 0.5 second duration, the long step takes 0.475 s and the short one 0.025 s.
        ScaleAnimMaxScale = new Vector3(1.05f, 1.05f, 1f);
        ScaleAnimDuration = 0.5f;
    }

    #region public functions
    protected void OnCloseClick(GameObject go)
    {
        try
        {
            if (IsInvoking("PeriodicUpdate"))
            {
                 CancelInvoke("PeriodicUpdate");
            }
        }
        catch (Exception e)
        {
            Logger.LogUi(LogLevel.WARN, string.Format("Exception occurred from CancelInvoke (msg: {0})", e.Message));
        }
        Hide();
    }

    public override void Show()
    {
        // Ignores repeat calls while the panel is shown or mid-transition, so the scale chain is
        // not restarted.
        if (Shown || InViewTransition)
        {
            return;
        }

        base.Show();

        ChangeScale(ScaleAnimMaxScale, "ShowScaleUpComplete", gameObject, ScaleAnimDuration * 0.95f);
    }

    private void ShowScaleUpComplete()
    {
         ChangeScale(Vector3.one, "NotifyShowComplete", gameObject, ScaleAnimDuration * 0.05f);
    }

    public override void Hide()
    {
        if (!Shown || InViewTransition)
        {
            return;
        }
        
        base.Hide();

        ChangeScale(ScaleAnimMaxScale, "HideScaleUpComplete", gameObject, ScaleAnimDuration * 0.05f);
    }

    private void HideScaleUpComplete()
    {
        ChangeScale((Vector3.one/1000), "NotifyHideComplete", gameObject, ScaleAnimDuration * 0.95f);
    }
    #endregion
}
