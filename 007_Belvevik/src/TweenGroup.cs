/*
 * Plays, as one group, the UITweeners on a target (or its children) whose tweenGroup value is
 * listed in tweenGroupList, and reports when all have finished. Play zeroes both counters, counts
 * each matching tween it starts and hooks SomeTweenFinished to it; each finish raises
 * finishedCount, and once it reaches startedCount onFinished fires and the target may be disabled
 * by play direction. StopAndResetAll resets and disables every tween found, whatever its group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweener that doesn't actually tween anything.
/// </summary>

[AddComponentMenu("NGUI/Tween/Group")]
public class TweenGroup: MonoBehaviour {
	public delegate void AllTweensCompleted(MonoBehaviour tweenGroup);
	/// <summary>
	/// Disabling the target in SomeTweenFinished happens only when this delegate has a subscriber.
	/// </summary>
	public AllTweensCompleted onFinished;
	public List<Int32> tweenGroupList = new List<Int32>();

	public GameObject tweenTarget;

	public bool resetOnPlay = false;
	public AnimationOrTween.EnableCondition ifDisabledOnPlay;
	public AnimationOrTween.DisableCondition disableWhenFinished;
	public bool includeChildren = false;

	private Int32 finishedCount = 0;
	private Int32 startedCount = 0;
	private Boolean playForward;
					
	private UITweener[] mTweens;

	public void SomeTweenFinished(UITweener tween) {
		finishedCount++;

		// With three started tweens, the third finish fires onFinished.
		if (finishedCount >= startedCount) {
			if ( onFinished != null ) {
				onFinished(this);

				if (tweenTarget != null) {
					if (disableWhenFinished == AnimationOrTween.DisableCondition.DisableAfterForward && playForward) {
						tweenTarget.SetActive(false);
					} else if (disableWhenFinished == AnimationOrTween.DisableCondition.DisableAfterReverse && !playForward) {
						tweenTarget.SetActive(false);
					}
				}
			}
		}
	}

	public void StopAndResetAll() {
		GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;

		mTweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		if (mTweens.Length > 0) {
			for (int i = 0, imax = mTweens.Length; i < imax; ++i) {
				UITweener tween = mTweens[i];
				tween.Reset();
				tween.enabled = false;
			}
		}
	}

	public void Play(Boolean forward = true) {
		playForward = forward;

		finishedCount = 0;
		startedCount = 0;

		GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;

		// An inactive target is played only under EnableThenPlay; otherwise Play returns with the
		// counters already zeroed.
		if (!NGUITools.GetActive(go)) {
			if (ifDisabledOnPlay != AnimationOrTween.EnableCondition.EnableThenPlay) return;
			go.SetActive(true);
		}

		mTweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();

		// With no tweens found onFinished never fires; the target is just disabled unless
		// DoNotDisable is set.
		if (mTweens.Length == 0) {
			if (disableWhenFinished != AnimationOrTween.DisableCondition.DoNotDisable) go.SetActive(false);
		} else {
			bool activated = false;
			for (int i = 0, imax = mTweens.Length; i < imax; ++i) {
				UITweener tween = mTweens[i];

				// If this tween is watched by this tweenGroup, start it up
				if( tweenGroupList.Contains( tween.tweenGroup ) ) {
					startedCount++;
			
					if (!activated && !NGUITools.GetActive(go)) {
						activated = true;
						go.SetActive(true);
					}
					
					// Removing before adding keeps repeated Play calls from hooking the same tween
					// twice.
					tween.onFinished -= SomeTweenFinished;
					tween.onFinished += SomeTweenFinished;

					tween.Play(forward);

					if (resetOnPlay) tween.Reset();
				}
			}
		}
	}
}
