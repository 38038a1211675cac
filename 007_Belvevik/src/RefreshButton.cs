/*
 * Invalidates the request session and then reloads the dynamic loading scene when its click
 * handler runs; Start and Update are empty.
 */
using UnityEngine;
using Belvevik.Kotr;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;

public class RefreshButton : MonoBehaviour {

	void Start () {
	}
	
	void Update () {
	
	}

	private void RefreshButtonClicked (GameObject obj)
	{
		KotrContext.Instance.RequestMaker.InvalidateSession ();
		ClientSingleton.Instance.TransitionManager.LoadScene ("dynamicloading", true);
	}
}
