using UnityEngine;

/// <summary>
/// Scales this transform to enclose the active children of target, plus padding.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/ScaleToEnclosure")]
public class UIScaleToEnclosure : MonoBehaviour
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
	/// Set in Start; a Reposition before that only raises repositionNow.
	/// </summary>
	private bool mStarted = false;
	private System.Collections.Generic.List<Transform> mChildren = new System.Collections.Generic.List<Transform>();
	
	/// <summary>
	/// Method that returns a list of active children from its target transform
	/// </summary>
	 public System.Collections.Generic.List<Transform> children
	{
		// Rebuilt only while empty, so Reposition clears it to rescan. target must be assigned,
		// and inactive children are skipped.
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
		// Default Bounds sit at the origin, so each child's pivot always lies inside its
		// encapsulated bounds.
		Bounds[] bounds = new Bounds[count];
		
		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			
			Vector3 scale = t.localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[i].Encapsulate(b);
		}
		
		// Starting at zero keeps target's origin enclosed. Children spanning x -30 to 70 with
		// paddingX 10 give scale x 110.
		float minY = 0f;
		float maxY = 0f;
		
		float minX = 0f;
		float maxX = 0f;
		
		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Vector3 pos = children[i].localPosition;
			
			if (pos.y + bounds[i].min.y < minY) minY = pos.y + bounds[i].min.y;
			if (pos.y + bounds[i].max.y > maxY) maxY = pos.y + bounds[i].max.y;
			
			if (pos.x + bounds[i].min.x < minX) minX = pos.x + bounds[i].min.x;
			if (pos.x + bounds[i].max.x > maxX) maxX = pos.x + bounds[i].max.x;
		}
		
		// Axes not enabled keep this transform's current scale. z is never changed.
		Vector3 newScale = transform.localScale;
		if (scaleX)
		{
			newScale.x = maxX - minX + paddingX;
			// The cast truncates toward zero, so 110.8 becomes 110.
			if (roundToInt) newScale.x = (int)newScale.x;
		}
		if (scaleY)
		{
			newScale.y = maxY - minY + paddingY;
			if (roundToInt) newScale.y = (int)newScale.y;
		}
			
		transform.localScale = newScale;
	}
	/// <summary>
	/// Rrepositioning of the wodgers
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
		
			// With no active children, target's scale is copied on the enabled axes, without
			// padding.
			if(list.Count > 0)
				RepositionVariableSize(list);
			else
				transform.localScale = new Vector3(scaleX ? target.localScale.x : transform.localScale.x,
				                                   scaleY ? target.localScale.y : transform.localScale.y, transform.localScale.z);
				
			if(onScaleChange != null)
				onScaleChange(transform.localScale);
				
			if(onReposition != null)
				onReposition(gameObject);
			
		}
		else
		{
			repositionNow = true;
		}
	}
	/// <summary>
	/// for UI Stuff
	/// </summary>
	void Start ()
	{
		mStarted = true;
		Reposition();
	}
	/// <summary>
	/// Called at the end of the frame, when everything else has been processed
	/// </summary>
	/// <remarks> 
	/// This happens way after the UI update in the Unity  game cycle, and the Update 
	/// calls.
	///
	/// So after everything has moved about on the screen, this is 
	/// really  for fixing up the laold. 
	/// </remarks>
	void LateUpdate ()
	{
		// The flag is cleared before repositioning. watchTarget repeats this every frame.
		if (repositionNow || watchTarget)
		{
			repositionNow = false;
			Reposition();
		}
	}
}
