using UnityEngine;


/// <summary>
/// We have discovered the unity IOS scaling algorithm has a rounding bug that seems to make our IOS application look
/// sketchy.
///
/// http://blogs.unity3d.com/2012/11/22/high-resolution-displays-on-ios/
/// http://wiki.unity3d.com/index.php?title=iPhoneResolution
///
/// The workaround seems to be to change authored min font size based on device pixel density or
/// to work with native resolution and authored content matrix scaling.
///
/// </summary>
public static class UnityScreenCoordsUtils {

    private static float native_width  = 960;
    private static float native_height = 540;

	/// <summary>
	/// Makes a multiple version of the native res
	/// </summary>
		public static void ScaleUpUIMatrix() {

    	// Integer multiples of 960x540, clamped to 1..10. For example 2048 wide gives 2 and 800
    	// wide gives 1.
    	var ratio_v = Mathf.Clamp(Mathf.FloorToInt(Screen.width / native_width), 1, 10);
    	var ratio_h = Mathf.Clamp(Mathf.FloorToInt(Screen.height / native_height), 1, 10);

		// Also offsets all IMGUI drawing by 25,25 pixels.
		GUI.matrix = Matrix4x4.TRS(new Vector3(25, 25, 0), Quaternion.identity, new Vector3(ratio_v, ratio_h, 1));
	}

	public static int GetScreenSizeBasedFontZie() {
		// One twentieth of the shorter side. For example 1080 gives 54.
		return Mathf.RoundToInt(Mathf.Min(Screen.width, Screen.height)/20f);
	}

	public static void AdjustSkinFontSizes() {
			var fontsize = GetScreenSizeBasedFontZie();
			GUI.skin.textField.fontSize = fontsize;
			GUI.skin.button.fontSize = fontsize;
	}

} // class
