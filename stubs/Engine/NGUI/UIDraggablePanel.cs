// Stand-in for NGUI's UIDraggablePanel (not the real library): moves its clipped panel's contents by drags, scrolls and grid snapping, kept within the contents' bounds; moves are immediate.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public enum ShowCondition
	{
		Always,
		OnlyIfNeeded,
		WhenDragging,
	}

	public delegate void OnSnap(int index);
	public delegate void OnClickWithoutDrag();
	public delegate void OnHoverStateChanged(bool state);

	/// <summary>The axes the contents move along (x horizontal, y vertical): both unless set, as in NGUI.</summary>
	public Vector3 scale = Vector3.one;
	public float scrollWheelFactor = 0.25f;
	public float momentumAmount = 35f;
	/// <summary>Where ResetPosition puts the view: 0 left/top, 1 right/bottom.</summary>
	public Vector2 relativePositionOnReset = Vector2.zero;
	public ShowCondition showScrollBars = ShowCondition.OnlyIfNeeded;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	/// <summary>The momentum left from the last drag (moves are immediate here: it is only kept).</summary>
	public Vector3 currentMomentum = Vector3.zero;

	public OnSnap onSnapBegin;
	public OnSnap onSnapFinished;
	public OnClickWithoutDrag onClickWithoutDrag;
	public OnHoverStateChanged onHoverStateChanged;

	UIPanel mPanel;
	Bounds mBounds;
	bool mCalculatedBounds = false;
	bool mPressed = false;
	bool mDragged = false;
	int mCurrentIndex = 0;

	/// <summary>The panel that clips the contents.</summary>
	public UIPanel panel
	{
		get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; }
	}

	/// <summary>Whether the panel is pressed (a drag may be going on).</summary>
	public bool pressed { get { return mPressed; } }

	/// <summary>The box around the contents, in the panel's space.</summary>
	Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
			}
			return mBounds;
		}
	}

	/// <summary>The view: the clipping rectangle's edges (left, bottom) to (right, top) in the panel's space.</summary>
	Vector4 view
	{
		get
		{
			UIPanel p = panel;
			Vector4 clip = p != null ? p.clipRange : Vector4.zero;
			return new Vector4(clip.x - clip.z * 0.5f, clip.y - clip.w * 0.5f, clip.x + clip.z * 0.5f, clip.y + clip.w * 0.5f);
		}
	}

	/// <summary>Whether the contents are larger than the view along a moving axis.</summary>
	public bool shouldMove { get { return shouldMoveHorizontally || shouldMoveVertically; } }

	bool shouldMoveHorizontally
	{
		get { return scale.x != 0f && bounds.size.x > view.z - view.x + 0.5f; }
	}

	public bool shouldMoveVertically
	{
		get { return scale.y != 0f && bounds.size.y > view.w - view.y + 0.5f; }
	}

	/// <summary>Whether the view shows the start (top or left) of the contents.</summary>
	public bool atBeginning
	{
		get
		{
			Bounds b = bounds; Vector4 v = view;
			return scale.y != 0f ? b.max.y <= v.w + 0.5f : b.min.x >= v.x - 0.5f;
		}
	}

	/// <summary>Whether the view shows the end (bottom or right) of the contents.</summary>
	public bool atEnd
	{
		get
		{
			Bounds b = bounds; Vector4 v = view;
			return scale.y != 0f ? b.min.y >= v.y - 0.5f : b.max.x <= v.z + 0.5f;
		}
	}

	/// <summary>Moves the contents by relative, keeping the view where it is on screen.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null)
		{
			Vector4 cr = p.clipRange;
			cr.x -= relative.x;
			cr.y -= relative.y;
			p.clipRange = cr;
		}
		mCalculatedBounds = false;
		UpdateScrollbars(false);
	}

	/// <summary>Moves the contents back inside the view where they went past it; true when they moved (always at once here).</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector4 v = view;
		Vector3 offset = Vector3.zero;
		if (scale.x != 0f) offset.x = ConstrainAxis(b.min.x, b.max.x, v.x, v.z, false);
		if (scale.y != 0f) offset.y = ConstrainAxis(b.min.y, b.max.y, v.y, v.w, true);
		if (offset.sqrMagnitude > 0.0001f)
		{
			MoveRelative(offset);
			currentMomentum = Vector3.zero;
			return true;
		}
		return false;
	}

	/// <summary>How far to move contents [min, max] so they cover view [vMin, vMax]; contents smaller than the view keep to its start (top when fromMax).</summary>
	static float ConstrainAxis(float min, float max, float vMin, float vMax, bool fromMax)
	{
		if (max - min < vMax - vMin) return fromMax ? vMax - max : vMin - min;
		if (min > vMin) return vMin - min;
		if (max < vMax) return vMax - max;
		return 0f;
	}

	/// <summary>Stops any spring moving the panel.</summary>
	public void DisableSpring()
	{
		SpringPosition sp = GetComponent<SpringPosition>();
		if (sp != null) sp.enabled = false;
	}

	/// <summary>Puts the view at relativePositionOnReset of the contents.</summary>
	public void ResetPosition()
	{
		mCalculatedBounds = false;
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y);
	}

	/// <summary>Places the view at x (0 left, 1 right) and y (0 top, 1 bottom) of the contents.</summary>
	void SetDragAmount(float x, float y)
	{
		Bounds b = bounds;
		Vector4 v = view;
		Vector3 offset = Vector3.zero;
		if (scale.x != 0f)
		{
			float room = Mathf.Max(0f, b.size.x - (v.z - v.x));
			offset.x = (v.x - b.min.x) - room * Mathf.Clamp01(x);
		}
		if (scale.y != 0f)
		{
			float room = Mathf.Max(0f, b.size.y - (v.w - v.y));
			offset.y = (v.w - b.max.y) + room * Mathf.Clamp01(y);
		}
		if (offset.sqrMagnitude > 0f) MoveRelative(offset);
		else UpdateScrollbars(false);
	}

	/// <summary>Sets the scroll bars to the view's place in the contents (recalcBounds: measure the contents again first).</summary>
	public void UpdateScrollbars(bool recalcBounds)
	{
		if (recalcBounds) mCalculatedBounds = false;
		Bounds b = bounds;
		Vector4 v = view;
		if (horizontalScrollBar != null && b.size.x > 0f)
		{
			float room = b.size.x - (v.z - v.x);
			horizontalScrollBar.barSize = Mathf.Clamp01((v.z - v.x) / b.size.x);
			horizontalScrollBar.scrollValue = room > 0f ? (v.x - b.min.x) / room : 0f;
		}
		if (verticalScrollBar != null && b.size.y > 0f)
		{
			float room = b.size.y - (v.w - v.y);
			verticalScrollBar.barSize = Mathf.Clamp01((v.w - v.y) / b.size.y);
			verticalScrollBar.scrollValue = room > 0f ? (b.max.y - v.w) / room : 0f;
		}
	}

	public void UpdateScrollbarsRecalcBounds()
	{
		UpdateScrollbars(true);
	}

	/// <summary>Measures the contents as if their lowest edge sat at y 0 (nothing is moved).</summary>
	public void SetBoundsMinToZeroY()
	{
		Bounds b = bounds;
		Vector3 min = b.min;
		min.y = 0f;
		b.min = min;
		mBounds = b;
		mCalculatedBounds = true;
	}

	/// <summary>A press on the contents; a release without a drag is a click (onClickWithoutDrag).</summary>
	public void Press(bool isPressed)
	{
		if (!enabled) return;
		mPressed = isPressed;
		if (isPressed)
		{
			mDragged = false;
			currentMomentum = Vector3.zero;
			DisableSpring();
		}
		else
		{
			if (!mDragged && onClickWithoutDrag != null) onClickWithoutDrag();
			// A picker (the grid on the panel itself) settles on the cell that the drag left nearest the view's centre.
			if (mDragged && GetComponent<UIGrid>() != null) SnapToGridIndex(NearestCell());
			else RestrictWithinBounds(false);
		}
	}

	/// <summary>The index (among the grid's active children) of the cell nearest the view's centre along the moving axes.</summary>
	int NearestCell()
	{
		Transform gt = GetComponent<UIGrid>().transform;
		Vector4 clip = panel != null ? panel.clipRange : Vector4.zero;
		int nearest = 0;
		float best = float.MaxValue;
		for (int i = 0, n = 0; i < gt.childCount; ++i)
		{
			Transform child = gt.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			Vector3 d = transform.InverseTransformPoint(child.position) - new Vector3(clip.x, clip.y, 0f);
			float distance = Mathf.Abs(d.x * scale.x) + Mathf.Abs(d.y * scale.y);
			if (distance < best) { best = distance; nearest = n; }
			n++;
		}
		return nearest;
	}

	/// <summary>A drag on the contents: they follow it along the moving axes.</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !mPressed) return;
		mDragged = true;
		Vector3 offset = Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
		currentMomentum = offset;
		MoveRelative(offset);
	}

	/// <summary>Scrolls by delta pixels times scrollWheelFactor: positive toward the start (top or left), then keeps within bounds.</summary>
	public void Scroll(float delta)
	{
		if (!enabled || scrollWheelFactor == 0f) return;
		DisableSpring();
		float amount = delta * scrollWheelFactor;
		MoveRelative(new Vector3(scale.x * amount, -scale.y * amount, 0f));
		RestrictWithinBounds(true);
	}

	void OnHover(bool isOver)
	{
		if (onHoverStateChanged != null) onHoverStateChanged(isOver);
	}

	/// <summary>The grid cell that was last snapped to.</summary>
	public int GetCurrentIndex() { return mCurrentIndex; }

	/// <summary>Snaps to this grid cell.</summary>
	public void SetCurrentIndex(int index) { SnapToGridIndex(index); }

	public void SnapToGridNext() { SnapToGridIndex(mCurrentIndex + 1); }

	public void SnapToGridPrevious() { SnapToGridIndex(mCurrentIndex - 1); }

	/// <summary>Moves the contents so that the grid's cell (its active child) of this index is at the view's centre; fires onSnapBegin and onSnapFinished.</summary>
	public void SnapToGridIndex(int index)
	{
		UIGrid grid = GetComponentInChildren<UIGrid>();
		if (grid == null) return;
		Transform gt = grid.transform;
		int count = grid.ActiveDirectChildrenCount();
		if (count == 0) return;
		index = Mathf.Clamp(index, 0, count - 1);
		// A layout asked for this frame (Reposition(false)) is done first, so that the cell is where the player will see it.
		if (grid.repositionNow) { grid.repositionNow = false; grid.Reposition(); }

		Transform cell = null;
		for (int i = 0, n = 0; i < gt.childCount; ++i)
		{
			Transform child = gt.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			if (n++ == index) { cell = child; break; }
		}

		if (onSnapBegin != null) onSnapBegin(index);
		Vector3 cellPos = transform.InverseTransformPoint(cell.position);
		UIPanel p = panel;
		Vector4 clip = p != null ? p.clipRange : Vector4.zero;
		MoveRelative(new Vector3(scale.x != 0f ? clip.x - cellPos.x : 0f, scale.y != 0f ? clip.y - cellPos.y : 0f, 0f));
		mCurrentIndex = index;
		if (onSnapFinished != null) onSnapFinished(index);
	}
}
