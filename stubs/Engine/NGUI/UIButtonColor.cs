// Stand-in for NGUI's UIButtonColor (not the real library): tints its target with TweenColor on hover and press.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	/// <summary>The object whose widget is tinted; this object when not set.</summary>
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public float duration = 0.2f;

	protected Color mColor;
	protected bool mStarted = false;
	protected bool mHighlighted = false;

	/// <summary>The target's colour when neither hovered nor pressed.</summary>
	public Color defaultColor
	{
		get { if (!mStarted) { mStarted = true; Init(); } return mColor; }
		set { if (!mStarted) { mStarted = true; Init(); } mColor = value; }
	}

	void Start()
	{
		if (!mStarted) { mStarted = true; Init(); }
	}

	/// <summary>Takes this object as the target when none is set, and the target widget's colour as the default.</summary>
	protected void Init()
	{
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		mColor = widget != null ? widget.color : Color.white;
	}

	protected virtual void OnEnable()
	{
		if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject));
	}

	void OnDisable()
	{
		if (mStarted && tweenTarget != null)
		{
			TweenColor tc = tweenTarget.GetComponent<TweenColor>();
			if (tc != null)
			{
				tc.color = mColor;
				tc.enabled = false;
			}
		}
	}

	public virtual void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (!mStarted) { mStarted = true; Init(); }
		TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : mColor));
	}

	public virtual void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (!mStarted) { mStarted = true; Init(); }
		TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
		mHighlighted = isOver;
	}
}
