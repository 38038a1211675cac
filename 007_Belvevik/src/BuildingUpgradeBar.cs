/*
 * Keeps a progress bar's _holder on screen over a settlement object. Start finds the orthographic
 * cameras named CameraSettlement and CameraUI. Each Update maps the object's position through the
 * settlement viewport into UI space, and skips this while either camera is missing.
 */
using Belvevik.Kotr.Model;
using UnityEngine;

public class BuildingUpgradeBar : MonoBehaviour {
	
	public Transform _holder;
	public UILabel _titleLabel;
	public UILabel _timeLabel;
	public UISprite _icon;
	public UISprite _background;
	public UISprite _progressImage;
	
	private Camera _cam;
	private Camera _uicam;
	
	private void Start() {
		foreach (Camera cam in Camera.allCameras) {
			if (cam.orthographic) {
				if (cam.name == "CameraSettlement") {
					this._cam = cam;
				} else if (cam.name == "CameraUI") {
					this._uicam = cam;
				}
			}
		}
	}
	
	private void Update() {
		if (this._cam != null && this._uicam != null) {
			Vector3 viewportPos = this._cam.WorldToViewportPoint(this.transform.position);
			Vector3 worldPos = this._uicam.ViewportToWorldPoint(viewportPos);
		
			this._holder.transform.position = new Vector3(worldPos.x, worldPos.y, this.transform.position.z);
		}
	}
}
