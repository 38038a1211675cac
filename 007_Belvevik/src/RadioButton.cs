/*
 * An NGUI toggle that shows its checked state in one of two ways: by swapping between the on, off
 * and hover sprite objects, or, with useMultipleSprites off, by tinting and scaling a single
 * sprite. Buttons that share the same radioButtonRoot form a group, and checking one calls
 * Set(false) on each other button under that root with the same root. Before Start, Set writes the
 * state straight through and rewrites startsChecked. Start then applies startsChecked as a real
 * change, which fires onStateChange. Clicks toggle isChecked, whose setter will not uncheck a
 * grouped button unless optionCanBeNone is set.
 */
using UnityEngine;

/// <summary>
/// Attach this script to a child of RadioButtonRoot to make it work.
/// </summary>

[AddComponentMenu("NGUI/Interaction/RadioButton")]
public class RadioButton : MonoBehaviour
{
    static public RadioButton current;

    public UnityEngine.Transform scaleTarget;
    public UISprite onSprite;
    public UISprite offSprite;
    public UISprite hoverSprite;
    public int startDepth;
    public int selectedDepth;
    public bool useMultipleSprites = true;
    public float tweenDuration = 0.2f;
    public Color hoverColor = Color.white;
    public Color offColor = Color.white;
    public Color onColor = Color.white;
    public Vector3 onScale = Vector3.one;
    public Vector3 offScale = Vector3.one;
    public Vector3 hoverScale = Vector3.one;
    public bool startsChecked = true;
    public UILabel label;
    public Color hoverTextColor;
    public Color onTextColor;
    public Color offTextColor;
    public bool changeTextColorOnStateChange = false;

    public Transform radioButtonRoot;
    public bool optionCanBeNone = false;

    public float hoverAlpha = 1f;
    public float offAlpha = 1f;
    public float onAlpha = 1f;

    [SerializeField, HideInInspector]
    bool option = false;

	public delegate void OnStateChange(bool state, RadioButton button);

	public OnStateChange onStateChange = null;

    /// <summary>
    /// Holds the state from the last effective Set. Unlike mChecked, it is written before the
    /// sibling buttons are unchecked.
    /// </summary>
    bool mWillBeChecked = false;
    public bool WillBeChecked
    {
        get
        {
            return mWillBeChecked;
        }
    }

    bool mChecked = true;
    public bool isChecked
    {
        get
        {
            return mChecked;
        }
        set
        {
            // Unchecking is only allowed with no group, with optionCanBeNone, or before Start, so
            // clicking the checked member of a group leaves it checked.
            if (radioButtonRoot == null || value || optionCanBeNone || !mStarted)
                Set(value);
        }
    }

    Transform mTrans;
    bool mStarted = false;

	/// <summary>
	/// Auto-upgrade.
	/// </summary>
	
	void Awake ()
	{
        mTrans = transform;

        // Folds each state's alpha into its colour, so tweens toward onColor, offColor or
        // hoverColor carry the configured transparency. hoverSprite is optional here, but onSprite
        // and offSprite must be assigned.
        if (hoverSprite != null)
        {
            hoverSprite.alpha = hoverAlpha;
            hoverColor = new Color(hoverColor.r, hoverColor.g, hoverColor.b, hoverAlpha);
        }
        onSprite.alpha = onAlpha;
        onColor = new Color(onColor.r, onColor.g, onColor.b, onAlpha);
        offSprite.alpha = offAlpha;
        offColor = new Color(offColor.r, offColor.g, offColor.b, offAlpha);
        if (useMultipleSprites)
        {
            onSprite.gameObject.SetActive(startsChecked);
            offSprite.gameObject.SetActive(!startsChecked);
            if (hoverSprite != null)
                hoverSprite.gameObject.SetActive(false);
        }
        else
        {
            SetColorsAndScale(startsChecked);
        }

        // When this serialized flag is set, Awake clears it and, if no root is assigned, uses the
        // parent transform as the group root.
        if(option)
        {
            option = false;

            if (radioButtonRoot == null)
                radioButtonRoot = mTrans.parent;
        }
	}

	/// <summary>
	/// Initialize the radio button state.
	/// </summary>

    void Start()
    {
        // Seeding mChecked with the opposite of startsChecked makes the Set call below pass its
        // mChecked != state test. The full visual update and the onStateChange callback therefore
        // run once at start.
        mChecked = !startsChecked;
        mWillBeChecked = false;

        // Must be set before Set, so that the call takes the started branch.
        mStarted = true;



        Set(startsChecked);
    }


    /// <summary>
    /// Waits until the end of the current frame before changing the object's active state.
    /// </summary>
    System.Collections.IEnumerator EnableDisableGameObjectNextFrameImpl(GameObject go, bool enable)
    {
        yield return new WaitForEndOfFrame();
        go.SetActive(enable);
    }

    void EnableDisableGameObjectNextFrame(GameObject go, bool enabled)
    {
        // A coroutine can only be started while this object is active in the hierarchy, so an
        // inactive button changes the sprite object at once instead.
        if (!enabled)
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(EnableDisableGameObjectNextFrameImpl(go, false));
            }
            else
            {
                go.SetActive(false);
            }
        }
        else
        {
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(EnableDisableGameObjectNextFrameImpl(go, true));
            }
            else
            {
                go.SetActive(true);
            }
        }
    }

	/// <summary>
	/// Notification sent by UICamera.
	/// </summary>

    protected virtual void OnHover(bool isOver)
    {
        if (enabled)
        {
            if (useMultipleSprites)
            {
                // In sprite-swap mode, hovering does nothing without a hover sprite. An unchecked
                // button shows only the hover sprite while hovered and only the off sprite
                // otherwise; a checked one always shows the on sprite. Every switch lands at the
                // end of the frame.
                if (hoverSprite == null)
                    return;
                if (!mChecked)
                {
                    EnableDisableGameObjectNextFrame(onSprite.gameObject, false);
                    EnableDisableGameObjectNextFrame(offSprite.gameObject, !isOver);
                    
                    if (changeTextColorOnStateChange && label != null)
                    {
                        label.color = isOver ? hoverTextColor : offTextColor;
                    }
                       
                    EnableDisableGameObjectNextFrame(hoverSprite.gameObject, isOver);
                }
                else
                {
                    if (changeTextColorOnStateChange && label != null)
                    {
                        label.color = onTextColor;
                    }
                    EnableDisableGameObjectNextFrame(onSprite.gameObject, true);
                    EnableDisableGameObjectNextFrame(offSprite.gameObject, false);
                    EnableDisableGameObjectNextFrame(hoverSprite.gameObject, false);
                }
            }
            else
            {
                if (isOver)
                {
                    // In single-sprite mode, a checked button tweens back to its on look whether
                    // hovered or not, while an unchecked one tweens to the hover or off look.
                    TweenColor.Begin(onSprite.gameObject, tweenDuration, mChecked ? onColor : hoverColor);
                    TweenScale.Begin(scaleTarget.gameObject, tweenDuration, mChecked ? onScale : hoverScale);
                }
                else
                {
                    TweenColor.Begin(onSprite.gameObject, tweenDuration, mChecked ? onColor : offColor);
                    TweenScale.Begin(scaleTarget.gameObject, tweenDuration, mChecked ? onScale : offScale);
                }
            }
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

	/// <summary>
	/// Check the radiobutton when clicked.
	/// </summary>

	void OnClick ()
	{
		// Goes through the isChecked setter, so the grouping rule applies.
		if (enabled) isChecked = !isChecked;
	}

    /// <summary>
    /// Snaps scale, colour and draw depth with no tween; the checked sprite draws at selectedDepth.
    /// </summary>
    void SetColorsAndScale(bool on)
    {
        scaleTarget.localScale = on ? onScale : offScale;
        onSprite.color = on ? onColor : offColor;
        onSprite.depth = on ? selectedDepth : startDepth;
    }

    void Set(bool state)
    {
        // A disabled component ignores every state change, including one sent by a sibling in its
        // group.
        if (!enabled)
            return;

        // Before Start, the state is written directly and stored in startsChecked, so a sibling
        // unchecked early will start unchecked; onStateChange is not called on this path.
        if (!mStarted)
        {
            mWillBeChecked = state;
            mChecked = state;
            startsChecked = state;
            if (useMultipleSprites)
            {
                onSprite.gameObject.SetActive(state);
                if (changeTextColorOnStateChange && label != null)
                {
                    label.color = state ? onTextColor : offTextColor;
                }
                offSprite.gameObject.SetActive(!state);
                if (hoverSprite != null)
                    hoverSprite.gameObject.SetActive(false);
            }
            else
            {
                SetColorsAndScale(state);
            }

            if (radioButtonRoot != null && state)
            {
                // Includes inactive children. Only buttons naming the same root are unchecked, so
                // separate groups under one transform stay apart.
                RadioButton[] childRadios = radioButtonRoot.GetComponentsInChildren<RadioButton>(true);
                for (int i = 0, imax = childRadios.Length; i < imax; ++i)
                {
                    RadioButton rb = childRadios[i];
                    if (rb == this)
                        continue;

                    if (rb.radioButtonRoot == radioButtonRoot)
                    {
                        rb.Set(false);
                    }
                }
            }
        }
        else if (mChecked != state)
        {

            // After Start, only a real change does anything; setting the current state again sends
            // no callback.
            mWillBeChecked = state;
            // Uncheck the other radio buttons that share this root
            if (radioButtonRoot != null && state)
            {
                RadioButton[] childRadios = radioButtonRoot.GetComponentsInChildren<RadioButton>(true);
                for (int i = 0, imax = childRadios.Length; i < imax; ++i)
                {
                    RadioButton rb = childRadios[i];
                    if (rb == this)
                        continue;

                    if (rb.radioButtonRoot == radioButtonRoot)
                    {
                        rb.Set(false);
                    }
                }
            }
            // If the state changed, update everything
            mChecked = state;
            if (useMultipleSprites)
            {
                onSprite.gameObject.SetActive(state);
                if (changeTextColorOnStateChange && label != null)
                {
                    label.color = state ? onTextColor : offTextColor;
                }
                offSprite.gameObject.SetActive(!state);
                if (hoverSprite != null)
                    hoverSprite.gameObject.SetActive(false);
            }
            else
            {
                // The snap sets the final values at once, and the tweens then start toward those
                // same values.
                SetColorsAndScale(state);
                TweenColor.Begin(onSprite.gameObject, tweenDuration, state ? onColor : offColor);
                TweenScale.Begin(scaleTarget.gameObject, tweenDuration, state ? onScale : offScale);
            }
            // Notify the listeners
			if (onStateChange != null) onStateChange(mChecked, this);
		}
	}


}
