// Stand-in for NGUI's UIScrollBar (not the real library): keeps its value and bar size (0-1) and fires onChange.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	public UISprite background;
	public UISprite foreground;
	/// <summary>Called after the value or the bar size changed.</summary>
	public OnScrollBarChange onChange;

	[SerializeField] float mScroll = 0f;
	[SerializeField] float mSize = 1f;

	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mScroll == v) return;
			mScroll = v;
			if (onChange != null) onChange(this);
		}
	}

	public float barSize
	{
		get { return mSize; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mSize == v) return;
			mSize = v;
			if (onChange != null) onChange(this);
		}
	}
}
