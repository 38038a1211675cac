/*
 * Draws ErrorText in a box titled Errors that covers the middle half of the screen; on a 1920 by
 * 1080 screen that is a 960 by 540 box at 480,270.
 */
using UnityEngine;

public class ErrorReporter : MonoBehaviour {
	
	public string ErrorText
	{
		get;
		set;
	}
	
	void OnGUI()
	{
		var screenWidth = Screen.width;
		var screenHeight = Screen.height;
		
		GUI.Box (
            new Rect (0.25f * screenWidth, 0.25f * screenHeight, 0.50f * screenWidth, 0.50f * screenHeight),
            "Errors"
		);
		GUI.Label (
            new Rect (0.25f * screenWidth, 0.25f * screenHeight + 30, 0.50f * screenWidth,
              0.50f * screenHeight - 30), ErrorText
		);
	}
}
