/*
 * Temporarily turns on a GameObject that is inactive in the hierarchy, then asks its parent
 * ICascadeableActive container to do the same. Later it puts each level back to its earlier
 * activeSelf. CascadeActiveState must run before RestoreActiveState, because restore reads the
 * flags that cascade records.
 */
using UnityEngine;
using Belvevik.Kotr.View.DigitWidgets.API;
using Belvevik.Lumberjack;

public class CascadableActiveComponent : MonoBehaviour, ICascadeableActive {

	public ICascadeableActive ParentContainer { get; set; }
	bool _selfWasActive;
	bool _selfWasActiveInHeirarchy;


	public void CascadeActiveState() {
	
		// Only an object that is inactive in the hierarchy is changed; its own activeSelf is saved
		// so restore can set it back.
		_selfWasActiveInHeirarchy = gameObject.activeInHierarchy;
		if (!_selfWasActiveInHeirarchy) {
			_selfWasActive = gameObject.activeSelf;
			gameObject.SetActive(true);
			if (ParentContainer != null) {
				ParentContainer.CascadeActiveState();
			}


		}
	}

	public void RestoreActiveState() {
	
		if (!_selfWasActiveInHeirarchy) {
			gameObject.SetActive(_selfWasActive);
			if(ParentContainer!=null) {
				ParentContainer.RestoreActiveState();
			} else if(!gameObject.activeInHierarchy)
			{
				Logger.LogUi(LogLevel.FATAL, name + ":: is not active and ParentContainer is null::" + gameObject.name);	
			}
		}
	}

		
	// Use this for initialization
	void Start () {
        if(ParentContainer ==null)
        {
            // If no container was assigned, the ICascadeableActive component on the parent
            // transform is used, which is null if the parent has none.
            ParentContainer = transform.parent.GetComponent(typeof (ICascadeableActive)) as ICascadeableActive;
        }
	}


}
