// Stand-in for NGUI's UIWidget (not the real library): a widget's colour, size, pivot and depth; no drawing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	/// <summary>Whether this widget shows the errors that a screen hands it (MediatedUi).</summary>
	public bool handlesErrors = true;
	/// <summary>The colour the widget takes while it shows an error.</summary>
	public Color errorColor = Color.red;

	protected UIPanel mPanel;
	protected bool mChanged = true;
	string mErrorType;
	Color mColorBeforeError;

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; mChanged = true; } }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	/// <summary>The alpha the widget is seen with: its own times its panel's.</summary>
	public float finalAlpha
	{
		get { UIPanel p = panel; return p != null ? mColor.a * p.alpha : mColor.a; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { if (mPivot != value) { mPivot = value; mChanged = true; } }
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; mChanged = true; } }
	}

	public virtual int width
	{
		get { return mWidth; }
		set { int v = Mathf.Max(value, 2); if (mWidth != v) { mWidth = v; mChanged = true; } }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { int v = Mathf.Max(value, 2); if (mHeight != v) { mHeight = v; mChanged = true; } }
	}

	/// <summary>The panel this widget belongs to: the nearest UIPanel up the hierarchy, unless one was set.</summary>
	public UIPanel panel
	{
		get { if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject); return mPanel; }
		set { mPanel = value; }
	}

	/// <summary>The widget's four corners in its own space, placed around its origin by its pivot.</summary>
	internal Vector3[] localCorners
	{
		get
		{
			float w = width, h = height;
			float x0 = 0f, y1 = 0f;
			if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) x0 = -w * 0.5f;
			else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) x0 = -w;
			if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) y1 = h * 0.5f;
			else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) y1 = h;
			float x1 = x0 + w, y0 = y1 - h;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public virtual void MarkAsChanged() { mChanged = true; }

	/// <summary>Sizes the widget to its content's natural size; the base widget has no content.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
	}

	protected virtual void Awake() { }

	public bool CanHandleErrors() { return handlesErrors; }

	/// <summary>Shows the error: the widget takes errorColor until ResetFromError.</summary>
	public void HandleError(string errorType)
	{
		if (mErrorType == null) mColorBeforeError = mColor;
		mErrorType = errorType;
		color = errorColor;
	}

	/// <summary>Gives back the colour the widget had before HandleError.</summary>
	public void ResetFromError()
	{
		if (mErrorType == null) return;
		mErrorType = null;
		color = mColorBeforeError;
	}
}
