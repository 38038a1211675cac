using UnityEngine;
using System.Collections.Generic;

public class WebMobileDisable : MonoBehaviour 
{
	public UIEventListener.VoidDelegate onDone;
	public List<GameObject> EnableWeb;
	public List<GameObject> EnableMobile;

	private void Start()
	{
		foreach(GameObject go in EnableWeb)
		{
			bool active = false;
			#if UNITY_WEBPLAYER || UNITY_WEBGL
			active = true;
			#endif
			go.SetActive(active);
		}
		
		foreach(GameObject go in EnableMobile)
		{
			bool active = false;
			#if UNITY_ANDROID || UNITY_IOS
			active = true;
			#endif
			go.SetActive(active);
		}
		
		if (onDone != null)
		{
			onDone(gameObject);
		}
	}
}
