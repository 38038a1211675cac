// Stand-in for NGUI's UIDrawCall (not the real library): its clipping kinds only; nothing is drawn.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		HardClip,
		AlphaClip,
		SoftClip,
	}
}
