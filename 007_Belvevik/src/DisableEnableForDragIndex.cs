/*
 * Sets every target to StateForCritera when the draggable panel snaps to IndexCritera, and to the
 * opposite state when it snaps to any other index.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Disables objects for a specific drag index
/// Disables all others no matter which state they are
/// </summary>
[RequireComponent(typeof(UIDraggablePanel))]
[AddComponentMenu("Digit/NGUI/Draggable Panel/Toggle GOs for Index")]
public class DisableEnableForDragIndex : MonoBehaviour
{
    public List<GameObject> Targets = new List<GameObject>();

    public int IndexCritera;
    public bool StateForCritera;
    public int StartupIndex;

    private void Awake()
    {
        UIDraggablePanel panel = GetComponent<UIDraggablePanel>();
        panel.onSnapFinished += OnSnapFinished;
    }

    public void OnSnapFinished(int index)
    {
        foreach (GameObject target in Targets)
        {
            if (target != null)
            {
                if (index == IndexCritera)
                {
                    target.SetActive(StateForCritera);
                }
                else if (index != IndexCritera && target.activeSelf == StateForCritera)
                {
                    target.SetActive(!StateForCritera);
                }
            }
        }
    }
}
