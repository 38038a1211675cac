/*
 * UITweener that writes a localized whole number into a label, moving linearly from from to to by
 * the tween factor; for 0 to 100 at factor 0.25 the label shows 25.
 */
using System;
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Tween the label's count.
/// </summary>

[AddComponentMenu("NGUI/Tween/LabelCount")]
public class TweenLabelCount : UITweener
{
	public long from;
	public UILabel label;
	public long to = 1;
	
	protected override void OnUpdate(float factor, bool isFinished) {
		label.text = L10NUtils.LocalizeNumber((long)System.Math.Round(this.from * (1.0f - factor) + this.to * factor));
	}

	static public TweenLabelCount Begin (UILabel label, float duration, long startQty, long targetQty) {
		TweenLabelCount comp = UITweener.Begin<TweenLabelCount>(label.gameObject, duration);
		comp.from = startQty;
		comp.to = targetQty;
		comp.label = label;
		return comp;
	}
}
