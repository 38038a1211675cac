using UnityEngine;
using System;
using System.Reflection;
/// <summary>
	/// Scale up a stretching background for scrolling with a Transform if window height or width
	/// is changed. This script will still maintain its offsets equally across all devices or screen sizes. 
	/// <code>
	/// private void Start()
	/// {
	///   // NOTE! *Important* If you are changing the aspect of you layout use the InvokeRepeating method inside the
	///	  // Start method
	///   InvokeRepeating("UpdateStretch", 0.0f, 1.0f);
	///   
	///   // THEN you can UnityEngine.Object.Destroy(this.gameObject) to top InvokeRepeating for an optimized performance
	///
	///   // ONLY use this if you are positioning a streching background layout, by manipulating means of its physical position,
	///   // otherwise this script will cause a bug if you use it for jitering/juicing effects!
	/// }
	/// </code> 
 	/// </summary>
	///
[AddComponentMenu("NGUI/UI/ScaleStretch")]
[ExecuteInEditMode]
public class UIScaleStretch : MonoBehaviour
{
	/// <summary>
	/// Chooses which axes UpdateStretch sets; an axis not chosen keeps its scale.
	/// </summary>
	public enum Style
	{
		Horizontal,
		Vertical,
		Both,
	}
 	public Style style = Style.Both;
 	public float xOffset = 0f;
	public float yOffset = 0f;
	
	Transform mTrans;
	UIRoot mRoot;
	/// <summary>
	/// Starts on the start of the script
	/// typically its the first object you want to run in your code
	/// </summary>
	void Start()
	{
		// Takes the first UIRoot found; the editor branch falls back to raw screen size if none
		// exists.
		mRoot = (UIRoot) UIRoot.FindObjectOfType(typeof(UIRoot));
		// invoke every 1 second because the screen constantly changes 
		InvokeRepeating("UpdateStretch", 0.0f, 1.0f);
	}
     /// <summary>
     /// Reflects into the editor assembly, so this is only called when Application.isEditor holds.
     /// </summary>
     private Vector2 GetMainGameViewSize()
     {
         Type T = Type.GetType("UnityEditor.GameView,UnityEditor");
         MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", (BindingFlags.Static | BindingFlags.NonPublic));
         System.Object Res = GetSizeOfMainGameView.Invoke(null, null);
         return (Vector2)Res;
     }
	/// <summary>
	/// Gets the offset (manual or automatic) of screensize
	/// </summary>
	/// <returns></returns>
 	Vector2 GetOffsetScreenSize()
 	{
 		// In the editor the game view size is multiplied by pixelSizeAdjustment; on devices raw
 		// pixels are used. A 1280-pixel screen with xOffset 40 gives scale x 1240.
 		if(Application.isEditor && (mRoot != null))
		{
           return new Vector2(GetMainGameViewSize().x * mRoot.pixelSizeAdjustment - xOffset, GetMainGameViewSize().y * mRoot.pixelSizeAdjustment - yOffset);
 		}
 		else
 		{
 			// mobile or standalone code
 			return new Vector2(Screen.width - xOffset, Screen.height - yOffset);
 		}
 	}
	/// <summary>
 	/// Updates the stretch
 	/// </summary>
 	public void UpdateStretch()
 	{
 		if (mTrans == null)
		{
		   mTrans = transform;
		}
 		
 		// change the local scale so we kill of perspective
 		// and can update this without problems.
		Vector3 newScale = mTrans.localScale;
 		
		if(style == Style.Both || style == Style.Horizontal)
			newScale.x = GetOffsetScreenSize().x;
		if(style == Style.Both || style == Style.Vertical)
			newScale.y = GetOffsetScreenSize().y;
		
 		// Assigns only on change, so an unchanged screen leaves the transform untouched.
 		if(mTrans.localScale != newScale)
 			mTrans.localScale = newScale;
	}
}
