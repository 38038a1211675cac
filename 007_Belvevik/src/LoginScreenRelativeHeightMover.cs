/*
 * Shifts a target transform vertically by a share of the screen height that grows with the height.
 * The shift is recomputed on start and on every screen size change event.
 */
using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;

public class LoginScreenRelativeHeightMover : MonoBehaviour
{
	[SerializeField]
	private Transform _targetTransform;
	[SerializeField]
	private float _percentage;
	private Vector3 _originalPosition;

	private void Awake()
	{
		_originalPosition = _targetTransform.localPosition;

		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenSizeChange;
		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += OnScreenSizeChange;

		MoveTarget(UnityEngine.Screen.height);
	}

	private void OnDestroy()
	{
		Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenSizeChange;	
	}
	
	private void OnScreenSizeChange(ScreenInfo oldInfo, ScreenInfo newInfo)
	{
		MoveTarget(newInfo.screenHeight);
	}

	private void MoveTarget(int screenHeight)
	{
		// Above 1000 pixels the original position is restored with no offset.
		if (screenHeight > 1000)
		{
			_targetTransform.localPosition = _originalPosition;
			return;
		}

		screenHeight = Mathf.Clamp(screenHeight, 540, 1000);
		// Example: a height of 810 with _percentage 10 gives a ratio of 0.5, a 5 percent share,
		// and an offset of 40.5 before rounding. Heights at or below 540 give no offset.
		var heightRatio = (screenHeight - 540f)/540f;
		var percentToMove = Mathf.Clamp(Mathf.Lerp(0, _percentage, heightRatio), -100, 100);
		var heightToMove = Utilities.RoundFloatNormal(screenHeight*percentToMove/100f);
		_targetTransform.localPosition = new Vector3(_originalPosition.x, _originalPosition.y + heightToMove, _originalPosition.z);
	}
}
