using Belvevik.Lumberjack;
using UnityEngine;

// Loads on demand able prefab from a resources file
// Not sure this will ever be used, but it's an example of what we will need to load remote resources
[AddComponentMenu("Digit/UI/OnClick/Enable Prefab GO Resource")]
[RequireComponent(typeof(Collider))]
public class OnClickEnablePrefabResource : MonoBehaviour 
{
	public string ResourceName = string.Empty;
	public string ParentNodeTag = "CenterAnchor";
	
	private GameObject prefab;
	
	private void OnClick()
	{
		// The instance is created once and reused on later clicks.
		if (prefab == null)
		{
	        GameObject go = (GameObject)Resources.Load(ResourceName, typeof(GameObject));
	        if (go == null)
	        {
		      Logger.LogUi(LogLevel.ERROR, "OnClickEnablePrefabResource failed to load '" + ResourceName + "' as GO from Resources");
		      return;
	        }
			else
			{
				prefab = (GameObject)GameObject.Instantiate(go);
				
				// FindWithTag returns null if no object has the tag, and the next line then
				// throws.
				GameObject parent = GameObject.FindWithTag(ParentNodeTag);
				prefab.transform.parent = parent.transform; // Parent node is most likely the "CenterAnchor"
			}
		}

        if (!prefab.activeSelf)
        {
            prefab.SetActive(true);
        }      
	}
	
}
