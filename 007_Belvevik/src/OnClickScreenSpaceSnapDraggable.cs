/*
 * Lets an item inside a draggable panel act as a snap button while the panel itself receives the
 * input. It subscribes to the panel's click-without-drag and hover events and decides by
 * screen-space bounds whether the pointer is over this item. A click over the item snaps the panel
 * to the next or previous item, to a set index, or to this item's own sibling index. While the
 * panel is hovered, Update sends OnHover to this object when the pointer enters or leaves the
 * item's bounds.
 */
using Belvevik.Lumberjack;
using UnityEngine;

[AddComponentMenu("Digit/NGUI/DraggablePlane/OnClick SnapTo")]
public class OnClickScreenSpaceSnapDraggable : MonoBehaviour
{
	public enum SnapGridMethod
	{
		NextItem,
		PreviousItem,
		SnapToIndex,
		SnapToIndexAsChild
	}

	public UIDraggablePanel Target;
	
	public SnapGridMethod SnapBehavior;
	public int SnapToindex = 0;
	
	/// <summary>
	/// Scratch values are reused on every bounds check, including the per-frame check in Update.
	/// </summary>
	private Bounds b;
	private Vector3 min;
	private Vector3 max;
	private Vector3 pos;
	private Rect r;
	
	private bool mIsHoverinOverPanel = false;
	private bool mIsHoveringMe = false;
	
    private void Awake() 
    {
		if (Target)
		{
	        Target.onClickWithoutDrag += OnPlaneClick;
        	Target.onHoverStateChanged += OnHoverChanged;
		}
    	else
    	{
	      Logger.LogUi(LogLevel.ERROR, "OnClickScreenSpaceSnapDraggable component on " +  gameObject.name + ": target is null");
		}
    }

	private void OnDestroy()
	{
		if (Target)
		{
			Target.onClickWithoutDrag -= OnPlaneClick;
			Target.onHoverStateChanged -= OnHoverChanged;
		}
	}
	
	private bool IsMouseOverMe()
	{
		b = NGUIMath.CalculateAbsoluteWidgetBounds(gameObject.transform);
		
		min = UICamera.currentCamera.WorldToScreenPoint(b.min);
		max = UICamera.currentCamera.WorldToScreenPoint(b.max);
		// The rect and the pointer are both converted to top-down y, Screen.height minus y, so
		// Contains compares them in one space.
		r.Set(min.x, Screen.height - min.y - gameObject.transform.localScale.y * 0.7f, max.x - min.x, max.y - min.y);	
		pos.Set(Input.mousePosition.x, Screen.height - Input.mousePosition.y, Input.mousePosition.z);
		if (r.Contains(pos))
		{
			return true;	
		}
		return false;
	}
	
    private void OnPlaneClick() 
    {
		if (IsMouseOverMe())
		{
			
			if (SnapBehavior == SnapGridMethod.SnapToIndexAsChild)
			{
				// Sets SnapToindex to this item's position among its siblings, e.g. the third
				// child gives 2, before the switch uses it.
				GetIndexFromChildPosition();
			}
			switch(SnapBehavior)
			{
				case SnapGridMethod.NextItem:
					Target.SnapToGridNext();
					break;
				case SnapGridMethod.PreviousItem:
					Target.SnapToGridPrevious();
					break;
				case SnapGridMethod.SnapToIndex:
				case SnapGridMethod.SnapToIndexAsChild:
					Target.SnapToGridIndex(SnapToindex);
					break;
			}
		}
    }
	
	private void OnHoverChanged(bool state)
	{
		mIsHoverinOverPanel = state;
		if (!mIsHoverinOverPanel)
		{
			// Clearing this here means Update sends no OnHover false when the panel reports the
			// pointer has left.
			mIsHoveringMe = false;
		}
	}

	private void Update()
	{
		if (mIsHoverinOverPanel && IsMouseOverMe())
		{
			// Messages are sent only on a change of state, not on every frame.
			if (!mIsHoveringMe)
			{
				SendMessage("OnHover",true, SendMessageOptions.DontRequireReceiver);
			}
			mIsHoveringMe = true;
		}
		else
		{
			if (mIsHoveringMe)
			{
				SendMessage("OnHover",false, SendMessageOptions.DontRequireReceiver);
			}
			mIsHoveringMe = false;
		}
	}
	
	
	private void GetIndexFromChildPosition()
	{
		if (SnapBehavior == SnapGridMethod.SnapToIndexAsChild)
		{
			Transform parent = transform.parent;
			int maxIndex = parent.childCount;
			for (int i = 0; i < maxIndex; i++)
			{
				if (parent.GetChild(i) == transform)
				{
					SnapToindex = i;
					break;
				}
			}
		}
	}
}
