// Stand-in for NGUI's TweenWidth (not the real library): tweens the width of the object's widget from/to.
using UnityEngine;

public class TweenWidth : UITweener
{
	public int from = 100;
	public int to = 100;

	UIWidget mWidget;

	public int width
	{
		get
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			return mWidget != null ? mWidget.width : 0;
		}
		set
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			if (mWidget != null) mWidget.width = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		width = Mathf.RoundToInt(from * (1f - factor) + to * factor);
	}
}
