// Stand-in for NGUI's UIAnchor (not the real library): keeps its screen-relative offset; no layout is done.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	/// <summary>Offset from the anchor point, as a fraction of the screen's size.</summary>
	public Vector2 relativeOffset = Vector2.zero;
}
