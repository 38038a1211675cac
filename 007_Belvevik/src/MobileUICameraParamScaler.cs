/*
 * On Android, iPhone, BlackBerry and WP8 players, Awake multiplies the sibling UICamera's touch
 * click and drag thresholds by the shared input scale once; on other platforms the thresholds stay
 * as authored.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

[RequireComponent (typeof(UICamera))]
public class MobileUICameraParamScaler : MonoBehaviour {
    private UICamera _uiCamera;

    void Awake() {
        _uiCamera = gameObject.GetComponent<UICamera>();

		if( Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.BlackBerryPlayer ||
            Application.platform == RuntimePlatform.WP8Player) {
	        // Scaling from NGui 1->NGui 3
	        float _scale = Utilities.GetInputScale();

	        _uiCamera.touchClickThreshold *= _scale;
	        _uiCamera.touchDragThreshold *= _scale;
		}
	}
}
