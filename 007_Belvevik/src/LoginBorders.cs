/*
 * Each frame, sizes two side border textures to cover the screen area outside a region 1.76 times
 * the screen height wide, and hides them when the screen is not wider than that region.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;

public class LoginBorders : MonoBehaviour
{
	[SerializeField]
	private UITexture _leftBorder;
	[SerializeField]
	private UITexture _rightBorder;
	private UIRoot _root;
	float sceneAspectRatio = 1.76f;

	private void Start ()
	{
		_root = FindObjectOfType<UIRoot>();
	}	
		
	private void Update ()
	{
		// Example: at 1920×1080 the region is 1900.8 wide, leaving 19.2 pixels, half per side,
		// scaled by Utilities.GetInputScale.
		var fullEmptyRect = sceneAspectRatio*Screen.height;
		var border = Utilities.GetInputScale()*0.5f*(Screen.width - fullEmptyRect);

		_leftBorder.height = Screen.height;
		_rightBorder.height = Screen.height;

		if (Screen.height > _root.minimumHeight)
		{
			_leftBorder.width = Mathf.CeilToInt(border);
			_rightBorder.width = Mathf.CeilToInt(border);
		}
		else // fix visual bugs on 2/3 resolution bound
		{
			// At or below the root's minimum height, the width is scaled by minimumHeight ÷
			// Screen.height.
			_leftBorder.width = Mathf.CeilToInt(border * _root.minimumHeight / Screen.height);
			_rightBorder.width = Mathf.CeilToInt(border * _root.minimumHeight / Screen.height);

			_leftBorder.height = Mathf.CeilToInt(Screen.height * _root.minimumHeight / Screen.height);
			_rightBorder.height = Mathf.CeilToInt(Screen.height * _root.minimumHeight / Screen.height);
		}

		// The borders show only when the screen is wider than the region.
		_leftBorder.enabled = fullEmptyRect < Screen.width;
		_rightBorder.enabled = fullEmptyRect < Screen.width;
	}
}
