// Stand-in for NGUI's UIPanel (not the real library): keeps its alpha and clipping rectangle; draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	/// <summary>Whether the panel's alpha is applied to the panels under it.</summary>
	public bool cascadeAlpha = false;
	/// <summary>Whether the panel clips within parentClippingPanel's rectangle as well as its own.</summary>
	public bool cascadeClipping = false;
	/// <summary>The panel whose clipping this one takes on when cascadeClipping is set.</summary>
	public UIPanel parentClippingPanel;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>The clipping rectangle: centre (x, y) and size (z, w), in the panel's space.</summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>Rebuilds the panel's draw calls: nothing is drawn here.</summary>
	public void Refresh() { }
}
