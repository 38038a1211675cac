/*
 * Stretches this object to the screen's pixel size every frame and hides the child mesh on very
 * wide screens.
 */
using UnityEngine;

public class Vignette : MonoBehaviour
{
	private MeshRenderer mesh;

	private void Start()
	{
		mesh = GetComponentInChildren<MeshRenderer>();
		ScaleVignette();
	}

	private void Update()
	{
		ScaleVignette();
	}

	private void ScaleVignette()
	{
		base.transform.localScale = new Vector3(Screen.width, Screen.height, 1f);
		// Shown below a 2.3 ratio: 1920x1080 gives 1.78 and shows it, while 2560x1080 gives about
		// 2.37 and hides it.
		mesh.enabled = ((float)Screen.width / (float)Screen.height < 2.3f);
	}
}
