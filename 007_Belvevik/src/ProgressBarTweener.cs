/*
 * Moves a SimpleProgressBar's Progress from one value to another over time with NGUI's UITweener;
 * Begin sets the tweener up on the bar's own object with its range and target bar.
 */
using UnityEngine;

/// <summary>
/// Tween a SimpleProgressBar's progress.
/// </summary>

[AddComponentMenu("NGUI/Tween/ProgressBar")]
public class ProgressBarTweener : UITweener
{
	public float from;
	public SimpleProgressBar progressBar;
	public float to = 1f;

	protected override void OnUpdate(float factor, bool isFinished) {
		// Factor 0 gives from and 1 gives to; with from 0.2, to 1 and factor 0.5, Progress is 0.6.
		progressBar.Progress = Mathf.Lerp(this.from, this.to, factor);
	}

	static public ProgressBarTweener Begin (SimpleProgressBar progressBar, float duration, float startProgress, float targetProgress) {
		ProgressBarTweener comp = UITweener.Begin<ProgressBarTweener>(progressBar.gameObject, duration);
		comp.from = startProgress;
		comp.to = targetProgress;
		comp.progressBar = progressBar;
		return comp;
	}
}
