/*
 * Only the first instance to start stays active; the shared static flag hides every later one.
 */
using UnityEngine;

public class DisableLoadingSlash : MonoBehaviour {
	
	private static bool shownSplash = false;
	
	void Start()
	{
		gameObject.SetActive( !shownSplash );
		shownSplash = true;
	}
}
