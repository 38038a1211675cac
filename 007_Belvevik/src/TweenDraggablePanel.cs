using UnityEngine;

/// <summary>
/// Tween the clip area of a draggable panel: its size and its center (x and y of each are used),
/// keeping the contents within the new area as it changes.
/// </summary>

[AddComponentMenu("NGUI/Tween/Draggable Panel Clipping")]
[RequireComponent(typeof(UIDraggablePanel))]
public class TweenDraggablePanel : UITweener
{
    public Vector3 fromSize = Vector3.one;
    public Vector3 toSize = Vector3.one;
    public Vector3 fromCenter = Vector3.zero;
    public Vector3 toCenter = Vector3.zero;

    private UIDraggablePanel _draggablePanel;

    public UIDraggablePanel cachedDraggablePanel
    {
        get {
            if ( _draggablePanel == null ) {
                _draggablePanel = GetComponent<UIDraggablePanel>();
            }
            return _draggablePanel;
        }
    }

    protected override void OnUpdate (float factor, bool isFinished)
    {
        ForceSetSizeAndCenter(Vector3.Lerp(fromSize, toSize, factor), Vector3.Lerp(fromCenter, toCenter, factor));
    }

    /// <summary>
    /// Sets the clip area at once, outside of any tween.
    /// </summary>
    public void ForceSetSizeAndCenter (Vector3 size, Vector3 center)
    {
        cachedDraggablePanel.panel.clipRange = new Vector4(center.x, center.y, size.x, size.y);
        cachedDraggablePanel.RestrictWithinBounds(true);
    }
}
