/*
 * Lays out this object's active direct children in one horizontal row centered on its origin,
 * changing only their local x. Start runs the layout once, so RefreshPositions must be called
 * again whenever children are toggled or the width, spacing or pivot change. Inactive children are
 * skipped and take no space.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;

public class CenterActiveChildren : MonoBehaviour
{
	[SerializeField]
	private int _childWidth;

	[SerializeField]
	private int _childSpacing;

	[SerializeField]
	private UIWidget.Pivot _childPivot;

	public int ChildWidth { get { return _childWidth; } set { _childWidth = value; } }
	public int ChildSpacing { get { return _childSpacing; } set { _childSpacing = value; } }
    public UIWidget.Pivot ChildPivot { get { return _childPivot; } set { _childPivot = value; } }

	// Use this for initialization
	void Start ()
    {
        RefreshPositions();
	}

    public void RefreshPositions()
    {
        List<Transform> activeChildren = new List<Transform>();
        for(int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                activeChildren.Add(child);
            }
        }

		int numActiveChildren = activeChildren.Count;
        // With no active children this is minus the spacing, and the placement loop below then
        // does nothing.
        int totalWidth = ChildWidth * numActiveChildren + ChildSpacing * (numActiveChildren - 1);
		int start = 0;
        // start is the first child's x, shifted by pivot because each child is placed by its pivot
        // point; integer division truncates odd sizes. Example, Center pivot, width 100, spacing
        // 10, three children: totalWidth 320, start -160 + 50 = -110, giving x = -110, 0, 110.
        switch (ChildPivot)
        {
            case UIWidget.Pivot.TopLeft:
            case UIWidget.Pivot.Left:
            case UIWidget.Pivot.BottomLeft:
				start = -totalWidth / 2;
                break;
            case UIWidget.Pivot.Top:
            case UIWidget.Pivot.Center:
            case UIWidget.Pivot.Bottom:
				start = -totalWidth / 2 + ChildWidth / 2;
                break;
            case UIWidget.Pivot.TopRight:
            case UIWidget.Pivot.Right:
            case UIWidget.Pivot.BottomRight:
				start = -totalWidth / 2 + ChildWidth;
                break;
        }

        for (int i = 0; i < numActiveChildren; i++)
        {
			activeChildren[i].localPosition = new Vector3(start, activeChildren[i].localPosition.y, activeChildren[i].localPosition.z);
			start += ChildWidth + ChildSpacing;
        }
	}
}
