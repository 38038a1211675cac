// Stand-in for NGUI's UIRoot (not the real library): the UI's height limits and the scale they give.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>Whether the UI is scaled to fit the screen (a project-wide setting).</summary>
	static public bool ScaleUIToFit = false;

	/// <summary>Below this screen height the UI keeps this height and is shrunk.</summary>
	public int minimumHeight = 320;

	/// <summary>The height the UI is laid out at: the screen's, or minimumHeight on a smaller screen.</summary>
	int activeHeight { get { return Mathf.Max(Screen.height, minimumHeight); } }

	/// <summary>UI units per screen pixel, as the game's callers read it (a screen size times activeScale is its size in UI units).</summary>
	public float activeScale { get { return pixelSizeAdjustment; } }

	/// <summary>UI pixels per screen pixel.</summary>
	public float pixelSizeAdjustment { get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; } }
}
