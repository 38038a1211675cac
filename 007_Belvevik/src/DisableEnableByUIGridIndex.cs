/*
 * Drives one on/off state for a list of GameObjects from the snap index of the draggable panel on
 * the same object. All targets hide when a snap begins, and once it finishes they take the boolean
 * stored at the index landed on.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIDraggablePanel))]
[AddComponentMenu("Digit/NGUI/Draggable Panel/Toggle GOs by Index")]
public class DisableEnableByUIGridIndex : MonoBehaviour
{
    public List<GameObject> Targets = new List<GameObject>();

    public List<bool> StateByIndex = new List<bool>();

    private bool targetState;

    public int StartupIndex;

    private void Awake()
    {
        //Initialize delegates
        UIDraggablePanel panel = GetComponent<UIDraggablePanel>();
        panel.onSnapFinished += OnSnapFinished;
        panel.onSnapBegin += OnSnapBegin;
        // Applied once here so the targets match StartupIndex before any snap has happened.
        OnSnapFinished(StartupIndex);
    }

    public void OnSnapBegin(int index)
    {
        //Hide all of our lock icons
        foreach (GameObject target in Targets)
        {
            if (target != null)
            {
                target.SetActive(false);
            }
        }
    }

    public void OnSnapFinished(int index)
    {
        // If an index is at or past the end of StateByIndex, nothing is set, so after OnSnapBegin
        // the targets stay hidden.
        if (index < StateByIndex.Count)
        {
            //Determine our target state
            targetState = StateByIndex[index];

            foreach (GameObject target in Targets)
            {
                if (target != null)
                {
                    target.SetActive(targetState);
                }
            }
        }
    }
}
