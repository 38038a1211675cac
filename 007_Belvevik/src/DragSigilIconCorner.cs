/*
 * Records whether the handle is held down, using NGUI's OnPress message.
 */
using UnityEngine;

public class DragSigilIconCorner : MonoBehaviour 
{
    public bool IsBeingDragged { get; private set; }

    void OnPress(bool pressed)
    {
        IsBeingDragged = pressed;
    }
}
