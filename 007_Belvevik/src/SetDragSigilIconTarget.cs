/*
 * Gives DragSigilIcon the material listed for each index the draggable panel snaps to, starting
 * with StartupIndex during Awake.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UIDraggablePanel))]
public class SetDragSigilIconTarget : MonoBehaviour 
{
    public DragSigilIcon TargetComponent;

    public int StartupIndex;
    public List<Material> Index2Material = new List<Material>();

    private void Awake()
    {
        UIDraggablePanel panel = GetComponent<UIDraggablePanel>();
        panel.onSnapFinished += OnSnapFinished;

        OnSnapFinished(StartupIndex);
    }

    public void OnSnapFinished(int index)
    {
        // Indexes past the end of the list, or null entries, leave the current material in place.
        if (index < Index2Material.Count && Index2Material[index] != null)
        {
            TargetComponent.SetMaterial(Index2Material[index]);
        }
    }
}
