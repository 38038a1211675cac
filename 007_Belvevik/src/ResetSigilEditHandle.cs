/*
 * On click, resets the sigil edit box to full size when the panel's current index is below 3, and
 * to the 30% size otherwise.
 */
using UnityEngine;

public class ResetSigilEditHandle : MonoBehaviour 
{
    public DragSigilIcon TargetEditHandle;
    public UIDraggablePanel GridSelectionProvider;

    void OnClick()
    {
        if (TargetEditHandle && GridSelectionProvider)
        {
            if (GridSelectionProvider.GetCurrentIndex() < 3)
            {
                TargetEditHandle.Reset();
            }
            else
            {
                TargetEditHandle.ResetForIcon();
            }

        }
    }
}
