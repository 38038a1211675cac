/*
 * A clickable icon in a selection list. A click reports _id to the registered callbacks and tweens
 * the item to 1.1 scale at full alpha. Reset tweens it back to unit scale at half alpha.
 * InTransition blocks clicks and resets while a tween runs and is cleared by the tween's finish
 * method, which is named by string.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.UI;
using Belvevik.Shared.UI.Widget.API;

public class SelectablePendingItem : MonoBehaviour
{
    public delegate void OnClickCallback(string id);

    public UISprite _icon;
    public UISprite _completeIcon;
    public UISprite _subIcon;
    public string _id;

    public enum State
    {
        Normal = 0,
        Grayscale
    };

    private OnClickCallback _clickMethod = null;

    #region states

    private bool InTransition { get; set; }
    public State DrawState { get; set; }

    public bool Complete
    {
        get
        {
            return _completeIcon.gameObject.activeSelf;
        }
        set
        {
            _completeIcon.gameObject.SetActive(value);
        }
    }

    #endregion

    protected void Awake()
    {
        // Added without removing first, so each Awake adds one more click handler.
        UIEventListener.Get(gameObject).onClick += OnItemClick;

        InTransition = false;
        DrawState = State.Normal;
    }

    private void StartChange(Vector3 newScale, float newAlpha, string callWhenComplete)
    {
        InTransition = true;

        TweenScale scaleTween = TweenScale.Begin(gameObject, 0.25f, newScale);
        scaleTween.eventReceiver = gameObject;
        scaleTween.method = UITweener.Method.EaseInOut;
        // Both tweens name the same method, so it runs once per tween; it only clears
        // InTransition.
        scaleTween.callWhenFinished = callWhenComplete;
        scaleTween.steeperCurves = true;

        TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, 0.25f, newAlpha);
        tweenAlpha.eventReceiver = gameObject;
        tweenAlpha.method = UITweener.Method.EaseInOut;
        tweenAlpha.callWhenFinished = callWhenComplete;
        tweenAlpha.steeperCurves = true;
    }

    protected void OnItemClick(GameObject go)
    {
        if (InTransition)
        {
            return;
        }

        if (_clickMethod != null)
        {
            // Callbacks run before the tween, so a listener such as SelectionPanel can reset the
            // other items first.
            _clickMethod(_id);
        }

        StartChange(new Vector3(1.1f, 1.1f, 1.0f), 1.0f, "OnSelectComplete");
    }

    private void OnSelectComplete()
    {
        InTransition = false;
    }

    private void OnDeselectComplete()
    {
        InTransition = false;
    }

    public void Reset()
    {
        // An item already at unit scale, e.g. never selected, is left alone.
        if (InTransition || gameObject.transform.localScale == Vector3.one)
        {
            return;
        }

        StartChange(new Vector3(1.0f, 1.0f, 1.0f), 0.5f, "OnDeselectComplete");
    }

    public void SetSelected()
    {
        // Goes through the click path, so callbacks fire and the grow tween starts unless a tween
        // is running.
        OnItemClick(null);
    }

    public void RegisterClickCallback(OnClickCallback clickMethod)
    {
        if (clickMethod != null)
        {
            // Callbacks accumulate; registering one twice makes it fire twice per click.
            _clickMethod += clickMethod;
        }
    }
}
