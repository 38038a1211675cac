/*
 * Shows only the object matching a draggable panel's snap index: every listed object is hidden
 * when a snap begins, and the one at the new index is shown when it finishes. Awake subscribes to
 * both events and applies the panel's current index at once.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIDraggablePanel))]
[AddComponentMenu("Digit/NGUI/Draggable Panel/Toggle From GO List")]
public class OnDraggableSnappedDoEnableGO : MonoBehaviour {
    
    public int StartupIndex = 0;
    public List<GameObject> Index2GoList = new List<GameObject>();
    
    void Awake()
    {
        UIDraggablePanel d = GetComponent<UIDraggablePanel>();
        d.onSnapFinished += OnSnapFinished;
        d.onSnapBegin += OnSnapBegin;
        OnSnapFinished(d.GetCurrentIndex());
    }
    
    public void OnSnapBegin(int index)
    {
        foreach (GameObject go in Index2GoList)
        {
            if (go != null)
            {
               go.SetActive(false);
            }
        }
    }
    
    public void OnSnapFinished(int index)
    {
        // An index at or past the end of the list leaves everything hidden.
        if (index < Index2GoList.Count)
        {
            if (Index2GoList[index] != null)
            {
                Index2GoList[index].SetActive(true);
            }
        }
    }
}
