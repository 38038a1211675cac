/*
 * A UIWidget whose width and height come from a padding size, rounded to whole pixels and anchored
 * top-left.
 */
using UnityEngine;

public class PaddingWidget : UIWidget
{
	[SerializeField] private Vector2 _paddingWidthHeight = new Vector2(5, 1);

	/// <summary>
	/// Setting the size also writes the rounded values into the widget's width and height.
	/// </summary>
	public Vector2 PaddingWidthHeight { get { return _paddingWidthHeight; } set { _paddingWidthHeight = value; width = Mathf.RoundToInt(_paddingWidthHeight.x); height = Mathf.RoundToInt(_paddingWidthHeight.y); } }
	protected override void Awake ()
	{
		base.Awake ();
		
		mPivot = Pivot.TopLeft;

		// Reapplying the serialized value pushes it into width and height once the base widget has
		// woken.
		PaddingWidthHeight = _paddingWidthHeight;
	}
}
