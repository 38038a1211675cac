// Stand-in for NGUI's UIStretch (not the real library): keeps its relative size; no layout is done.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	/// <summary>The size as a fraction of the stretched-to area.</summary>
	public Vector2 relativeSize = Vector2.one;
}
