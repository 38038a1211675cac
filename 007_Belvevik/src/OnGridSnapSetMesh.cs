/*
 * Sets a mesh filter's mesh to the one listed for a draggable panel's snap index each time a snap
 * finishes, starting with StartupIndex in Awake.
 */
using System.Collections.Generic;
using Belvevik.Lumberjack;
using UnityEngine;

[AddComponentMenu("Digit/NGUI/Draggable/OnSnap SetMesh")]
[RequireComponent(typeof(UIDraggablePanel))]
public class OnGridSnapSetMesh : MonoBehaviour 
{
    public MeshFilter Target;
    public int StartupIndex = 0;
    public List<Mesh> IndexToMesh = new List<Mesh>();
    
    private void Awake()
    {
		// Without a target the handler is never subscribed, so the component does nothing.
		if (Target == null)
		{
			Logger.LogUi(LogLevel.ERROR, "OnDraggableSnappedDoEnableGO - Target is empty! GO is: " + gameObject.name);
			return;
		}
		
        UIDraggablePanel d = GetComponent<UIDraggablePanel>();
        d.onSnapFinished += OnSnapFinished;
        OnSnapFinished(StartupIndex);
    }
    
    public void OnSnapFinished(int index)
    {
        // Out-of-range indices and null entries keep the current mesh, e.g. index 3 with three
        // meshes changes nothing.
        if (index < IndexToMesh.Count)
        {
            if (IndexToMesh[index] != null)
            {
                Target.mesh = IndexToMesh[index];
            }
        }
    }
}
