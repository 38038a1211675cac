using UnityEngine;

/// <summary>
/// Sizes this object's UIWidget to enclose the active children of target, plus padding.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/Interaction/ResizeWidgetToEnclosure")]
public class UIResizeWidgetToEnclosure : MonoBehaviour
{
	/// <summary>
	/// Transform that will be stretched
	/// </summary>
	public Transform target;
	/// <summary>
	/// Padding offset for the X axis
	/// </summary>
	public float paddingX = 0.0f;
	/// <summary>
	/// Padding offset for the Y axis
	/// </summary>
	public float paddingY = 0.0f;
	/// <summary>
	/// If set to true it'll allow to scale the X scale
	/// </summary>
	public bool scaleX = false;
	/// <summary>
	/// If set to true it'll allow to scale the Y scale
	/// </summary>
	public bool scaleY = true;
	/// <summary>
	/// Round the size to integer values.
	/// </summary>
	public bool roundToInt = true;
	/// <summary>
	/// Minimum width of the resizable widget
	/// </summary>
	public float minXSize;
	/// <summary>
	/// Minimum height of the resizable widget
	/// </summary>
	public float minYSize;
	/// <summary>
	/// If set to true the widget will be repositioned in the next LateUpdate
	/// </summary>
	public bool repositionNow = false;
	/// <summary>
	/// Callback triggered when the widget is done to finish repositioning
	/// </summary>
	public OnReposition onReposition;
	/// <summary>
	/// Callback triggered after the widget scale changes
	/// </summary>
	public OnScaleChange onScaleChange;
	/// <summary>
	/// If set to true the widget will be resized every LateUpdate
	/// </summary>
	public bool watchTarget = false;

	public delegate void OnReposition (GameObject gameObject);
	public delegate void OnScaleChange (Vector3 scale);
	
	
	/// <summary>
	/// Set in Start; a Reposition before that is deferred to the next LateUpdate.
	/// </summary>
	private bool mStarted = false;
	private UIWidget mWidget;
	private System.Collections.Generic.List<Transform> mChildren = new System.Collections.Generic.List<Transform>();
	
	/// <summary>
	/// Method that returns a list of active children from its target transform
	/// </summary>
	 public System.Collections.Generic.List<Transform> children
	{
		// Cached, and rebuilt only while empty, so Reposition clears it first to pick up changes.
		// target must be assigned. Inactive children are left out.
		get
		{
			if (mChildren.Count == 0)
			{
				Transform myTrans = target;
				mChildren.Clear();
				for (int i = 0; i < myTrans.childCount; ++i)
				{
					Transform child = myTrans.GetChild(i);
					if (child && child.gameObject && NGUITools.GetActive(child.gameObject)) mChildren.Add(child);
				}
			}
			return mChildren;
		}
	}
	/// <summary>
	/// Resize the widget to try to use the children's bounds
	/// </summary>
	/// <param name="children">List of children to use in the estimation</param>
	private void RepositionVariableSize (System.Collections.Generic.List<Transform> children)
	{
		int count = children.Count;
		// Each Bounds starts at the origin with zero size, so encapsulating keeps each child's own
		// pivot inside its bounds.
		Bounds[] bounds = new Bounds[count];

		// Starting at zero keeps the target's origin inside the enclosure. Children spanning y 10
		// to 50 give minY 0 and maxY 50.
		float minY = 0f;
		float maxY = 0f;
		
		float minX = 0f;
		float maxX = 0f;		
		
		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[i].Encapsulate(b);
		}
		
		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Vector3 pos = children[i].localPosition;
			
			if (pos.y + bounds[i].min.y < minY) minY = pos.y + bounds[i].min.y;
			if (pos.y + bounds[i].max.y > maxY) maxY = pos.y + bounds[i].max.y;
			
			if (pos.x + bounds[i].min.x < minX) minX = pos.x + bounds[i].min.x;
			if (pos.x + bounds[i].max.x > maxX) maxX = pos.x + bounds[i].max.x;
		}

		// This raises the far edge, not the span. With minX -20, maxX 60 and minXSize 100, the
		// width is 120.
		maxX = Mathf.Max(minXSize, maxX);
		maxY = Mathf.Max(minYSize, maxY);
		
		// An axis that is not scaled keeps this transform's own scale, and that value then becomes
		// the widget size.
		Vector3 newScale = transform.localScale;
		if (scaleX)
		{
			newScale.x = maxX - minX + paddingX;

			// The cast truncates toward zero, so 57.9 becomes 57 before padding is dropped in.
			if (roundToInt) newScale.x = (int)newScale.x;
		}
		if (scaleY)
		{
			newScale.y = maxY - minY + paddingY;

			if (roundToInt) newScale.y = (int)newScale.y;
		}
		
		mWidget.width = Mathf.RoundToInt(newScale.x);
		mWidget.height = Mathf.RoundToInt(newScale.y);
	}
	/// <summary>
	/// Reposition of the widget
	/// </summary>
	/// <returns>
	/// void.
	/// </returns>
	public void Reposition ()
	{
		if (mStarted)
		{
			mChildren.Clear();
			System.Collections.Generic.List<Transform> list = children;
			
			if(list.Count > 0)
				RepositionVariableSize(list);
			else
			{
				// With no active children, the size is copied from target's scale plus padding, or
				// from this scale on unscaled axes.
				mWidget.width = Mathf.RoundToInt((scaleX ? target.localScale.x : transform.localScale.x) + paddingX);
				mWidget.height = Mathf.RoundToInt((scaleY ? target.localScale.y : transform.localScale.y) + paddingY);		
			}
			
			if(onScaleChange != null)
				onScaleChange(new Vector3(mWidget.width, mWidget.height, transform.localScale.z));
			
			if(onReposition != null)
				onReposition(gameObject);
		}
		else
		{
			repositionNow = true;
		}
	}
	/// <summary>
	/// Awake this instance.
	/// </summary>
	/// <returns>
	/// void.
	/// </returns>
	void Awake()
	{
		mWidget = GetComponent<UIWidget>();
	}
	/// <summary>
	/// Start this instance.
	/// </summary>
	/// <returns>
	/// void.
	/// </returns>
	void Start ()
	{
		mStarted = true;
		Reposition();
	}
	/// <summary>
	/// Update this instance.
	/// </summary>
	void LateUpdate () 
	{
		// The flag is cleared first. watchTarget makes this run every frame.
		if (repositionNow || watchTarget)
		{
			repositionNow = false;
			Reposition();
		}
	}
}
