// Stand-in for NGUI's TweenHeight (not the real library): tweens the height of the object's widget from/to.
using UnityEngine;

public class TweenHeight : UITweener
{
	public int from = 100;
	public int to = 100;

	UIWidget mWidget;

	public int height
	{
		get
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			return mWidget != null ? mWidget.height : 0;
		}
		set
		{
			if (mWidget == null) mWidget = GetComponent<UIWidget>();
			if (mWidget != null) mWidget.height = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		height = Mathf.RoundToInt(from * (1f - factor) + to * factor);
	}
}
