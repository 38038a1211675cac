/*
 * Each frame, in the editor too, copies PixelRect into the render camera's pixel viewport.
 */
using UnityEngine;

using Belvevik.Shared.UI;

[ExecuteInEditMode]
public class RenderSigil : MonoBehaviour {

	public Camera RenderCam;
	public RenderTexture TargetTexture;
	public Rect PixelRect = new Rect(2f, 2f, 100f, 200f);

	void Update () {
		RenderCam.pixelRect = PixelRect;
	}
}
