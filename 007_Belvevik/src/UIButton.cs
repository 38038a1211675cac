using UnityEngine;

/// <summary>
/// This button is able to phase its color towards "disabled" or "normal" state dependent on whether the 'isEnabled' field is true or not.
/// IMPORTANT: In order to make it accessibel via NGUI.HitCheck the object with this script need to also have collider and the collider cannot be on a child object!
/// Otherwise any interaction with this button (like clicks) will not work correctly because they will not reach this button.
/// </summary>
[AddComponentMenu("NGUI/Interaction/Button")]
public class UIButton : UIButtonColor
{
    public Color disabledColor = Color.grey;

    /// <summary>
    /// Whether the button is currently active.
    /// </summary>

    public bool isEnabled
    {
        get
        {
            // The collider's enabled state is the button state. With no collider the button
            // reports disabled and the setter does nothing.
            Collider col = collider;
            return col && col.enabled;
        }
        set
        {
            Collider col = collider;

            if (!col) return;

            // Recolours only on a real change, so setting the same value twice starts no tween.
            if (col.enabled != value)
            {
                col.enabled = value;
                UpdateColor(value, false);
            }
        }
    }

    /// <summary>
	/// Button enable/disable check just to be safe.
	/// </summary>

	protected override void OnEnable ()
	{
        if (isEnabled)
        {
            base.OnEnable();
        }
        else
        {
            // A disabled button snaps to disabledColor at once instead of tweening.
            UpdateColor(false, true);
        }
	}

	/// <summary>
	/// Only tween the visuals if the button is enabled.
	/// </summary>

	public override void OnHover (bool isOver)
	{
        if (isEnabled)
        {
            base.OnHover(isOver);
        }
	}

	/// <summary>
	/// Only tween visuals if the button is enabled.
	/// </summary>

	public override void OnPress (bool isPressed)
	{
        if (isEnabled)
        {
            base.OnPress(isPressed);
        }
	}

    /// <summary>
    /// Update the button's color in the specified state.
    /// </summary>

    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        if (tweenTarget)
        {
            // If the object hasn't been started yet, initialize it first
            if (!mStarted)
            {
                // Runs Init once if this is called before the base start-up has done so.
                mStarted = true;
                Init();
            }

            Color c = shouldBeEnabled ? defaultColor : disabledColor;

            // Tweens over 0.15 s. When immediate, the end colour is applied now and the tween is
            // disabled.
            TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);

            if (immediate)
            {
                tc.color = c;
                tc.enabled = false;
            }
        }
    }
}
