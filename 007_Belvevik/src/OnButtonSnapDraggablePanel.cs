/*
 * On click, snaps a draggable panel to its next or previous grid item or to a fixed index, as set
 * in the inspector, and logs an error when no panel is assigned.
 */
using Belvevik.Lumberjack;
using UnityEngine;

[AddComponentMenu("Digit/NGUI/OnClick/Snap Draggable")]
public class OnButtonSnapDraggablePanel : MonoBehaviour
{
	public enum SnapGridMethod
	{
		NextItem,
		PreviousItem,
		SnapToIndex
	}

    public UIDraggablePanel Target;
    
	public SnapGridMethod SnapBehavior;
	public int SnapToindex = 0;
	
    private void OnClick() 
    {
		if (Target)
		{
			switch(SnapBehavior)
			{
				case SnapGridMethod.NextItem:
					Target.SnapToGridNext();
					break;
				case SnapGridMethod.PreviousItem:
					Target.SnapToGridPrevious();
					break;
				case SnapGridMethod.SnapToIndex:
					// The index is passed as set; nothing here checks it against the grid's item
					// count.
					Target.SnapToGridIndex(SnapToindex);
					break;
			}
		}
		else
		{
			Logger.LogUi(LogLevel.ERROR, "OnButtonSnapGrid component on " + gameObject.name + ": target is null");
		}
    }
}
