/*
 * Holds a fixed rect that DigitWidgetContainer uses as a child's size instead of measuring its
 * widgets.
 */
using UnityEngine;

public class DigitWidgetContainerBounds : MonoBehaviour 
{
    public Rect _extents;

    public Rect Extents
    {
        get { return _extents; }
        set { _extents = value; }
    }
}
