/*
 * Each frame, scrolls the renderer material's main texture offset downward by 0.1 per second.
 */
using UnityEngine;

public class TileSmoke : MonoBehaviour
{
	public Vector2 offset = Vector2.zero;

	private void Start()
	{
	}

	private void Update()
	{
		offset = new Vector2(offset.x, offset.y + Time.deltaTime * -0.1f);
		base.renderer.material.SetTextureOffset("_MainTex", offset);
	}
}
