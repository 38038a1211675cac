/*
 * Sizes and places a divider sprite. It picks the vertical or horizontal sprite name and moves the
 * sprite so it sits at a chosen pivot within a container of a given length. It applies its
 * serialized size on Awake.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Divider : MonoBehaviour {

	private static readonly string VERTICAL_SPRITENAME = "div_vert";
	private static readonly string HORIZONTAL_SPRITENAME = "div";

	[SerializeField] private UISprite _image;
	
	[SerializeField] private FivePointPivot _pivot;

	[SerializeField] private Vector2 _initialSize = new Vector2(100, 2);

	public UIAtlas SpriteAtlas { set { _image.atlas = value; } }

	public UISprite Image
	{
		get
		{
			return _image;
		}
	}

	public enum FivePointPivot
	{
		Left,
		Center,
		Top,
		Right,
		Bottom
	}

	public Color SpriteColor
	{
		set
		{
			_image.color = value;
		}
	}

	void Awake ()
	{
		// A size taller than it is wide counts as vertical. The container length passed on is the
		// divider's own length, so a centred 100 by 2 divider ends up at x 0.
		var vertical = _initialSize.x < _initialSize.y;

		var otherDimension = vertical ? Mathf.RoundToInt(_initialSize.y) : Mathf.RoundToInt(_initialSize.x);

		SizePixelSize((int)_initialSize.x, (int)_initialSize.y, vertical, otherDimension, _pivot);
	}

	void ReSize(int x, int y)
	{
		_image.width = x;
		_image.height = y;
	}

	/// <summary>
	/// Only the axis along the divider is positioned; the other stays 0. Centre-like pivots centre
	/// it, Right or Bottom push it to the container's end, and Top or Left leave it at 0. For width
	/// 100 in a container of 200 with Center, x is 100 - 50 = 50.
	/// </summary>
	public void SizePixelSize(int pixelWidth, int pixelHeight, bool isVertical, int containerHeightWidth, FivePointPivot pivotPoint)
	{
		_pivot = pivotPoint;

		var posv = Vector2.zero;

		if (isVertical)
		{
			_image.spriteName = VERTICAL_SPRITENAME;
			
			if (_pivot == FivePointPivot.Left || _pivot == FivePointPivot.Center || _pivot == FivePointPivot.Right)
				posv.y = 0.5f * containerHeightWidth - pixelHeight * 0.5f;
			
			else if (_pivot == FivePointPivot.Bottom)
				posv.y = containerHeightWidth - pixelHeight * 0.5f;
		}
		
		else
		{
			_image.spriteName = HORIZONTAL_SPRITENAME;
			
			if (_pivot == FivePointPivot.Top || _pivot == FivePointPivot.Center || _pivot == FivePointPivot.Bottom)
				posv.x = 0.5f * containerHeightWidth - pixelWidth * 0.5f;
			
			else if (_pivot == FivePointPivot.Right)
				posv.x = containerHeightWidth - pixelWidth * 0.5f;
		}
		
		_image.transform.localPosition = posv;
		
		ReSize(pixelWidth, pixelHeight);
	}

	public void SizePercentContainerSizeVertical(int pixelWidth, float yPercent, int containerHeight, FivePointPivot pivotPoint)
	{
		_pivot = pivotPoint;
		
		// The unrounded length is used for position and the rounded one for size. A height of 0.5
		// of 300 gives 150, so a centred y is 150 - 75 = 75.
		var actualHeight = containerHeight * yPercent;
		
		var roundedHeight = Mathf.RoundToInt(actualHeight);
		
		ReSize(pixelWidth, roundedHeight);
		
		var posv = Vector2.zero;
		
		if (_pivot == FivePointPivot.Left || _pivot == FivePointPivot.Center || _pivot == FivePointPivot.Right)
			posv.y = 0.5f * containerHeight - actualHeight * 0.5f;
		else if (_pivot == FivePointPivot.Bottom)
			posv.y = containerHeight - actualHeight * 0.5f;
		
		_image.transform.localPosition = posv;
	}
	
	public void SizePercentContainerSizeHorizontal(float xPercent, int pixelHeight, int containerWidth, FivePointPivot pivotPoint)
	{
		_pivot = pivotPoint;
		
		// Same rule on the x axis: 0.5 of 300 gives width 150, and a centred x is 75.
		var actualWidth = containerWidth * xPercent;
		
		var roundedWidth = Mathf.RoundToInt(actualWidth);
		
		ReSize(roundedWidth, pixelHeight);
		
		var posv = Vector2.zero;
		if (_pivot == FivePointPivot.Top || _pivot == FivePointPivot.Center || _pivot == FivePointPivot.Bottom)
			posv.x = 0.5f * containerWidth - actualWidth * 0.5f;
		else if (_pivot == FivePointPivot.Right)
			posv.x = containerWidth - actualWidth * 0.5f;
		
		_image.transform.localPosition = posv;
	}
}
