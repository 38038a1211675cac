/*
 * Drives the side bar that sums up the build, recruit and research queues, each through a
 * QueueWidgetItem. Clicking the bar hides it and raises OnSideBarHide, which QueueHolder uses to
 * open the queue window. ShowSideBar plays the tween back. Started and finished tasks flash a
 * short localized message on the matching item.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Animations;
using System;
using Belvevik.Shared.Utility.Locale;

public class QueueSideBar : MonoBehaviour {
	
	public enum QueueType {
		Builders,
		Recruiters,
		Researchers
	}

	public delegate void OnSideBarHideDelegate();


	[SerializeField] private QueueWidgetItem _builders;
	[SerializeField] private QueueWidgetItem _recruiters;
	[SerializeField] private QueueWidgetItem _researchers;
	[SerializeField] private UIEventListener _eventListener;

	private TweenGroup _tweenGroup;

	public OnSideBarHideDelegate OnSideBarHide;

	
	void Awake() {
		_tweenGroup = GetComponent<TweenGroup>();
		// Any click on the listener hides the bar, and the clicked object is not used.
		_eventListener.onClick += HideSideBar;
	}
	
	public void SetData(int buildQueueItems, bool builderCollect, int recruitQueueItems, bool recruiterCollect, int researchQueueItems, bool researchCollect) {
		// ShowComplete must be set before Text on each item, because the Text setter reads it to
		// pick the bubble colour.
		_builders.ShowComplete = builderCollect ;
		_builders.Text = buildQueueItems;

		_recruiters.ShowComplete = recruiterCollect;
		_recruiters.Text = recruitQueueItems;

		_researchers.ShowComplete = researchCollect;
		_researchers.Text = researchQueueItems;

	}
	
	public void ShowNotification(string notificationText, QueueType type) {
	}
	
	public void ShowSideBar() {
		// TweenGroup.Play is called with false to show the bar and with true to hide it.
		_tweenGroup.Play(false);
	}

	public void HideSideBar(GameObject go) {
		_tweenGroup.Play(true);
		if (OnSideBarHide != null)
		{
			OnSideBarHide();
		}
	}

	public void QueueItemStarted(QueueType type) {
		switch(type) {
		case QueueType.Builders:
			// Start messages use the one-line layout, and finish messages use the two-line one.
			_builders.ShowQueueMessageHolder(true, L10NUtils.Localize("queue_building_started"));
			break;
		case QueueType.Recruiters:
			_recruiters.ShowQueueMessageHolder(true, L10NUtils.Localize("queue_recruitment_started"));
			break;
		case QueueType.Researchers:
			_researchers.ShowQueueMessageHolder(true, L10NUtils.Localize("queue_research_started"));
			break;
		}
	}

	public void QueueItemFinished(QueueType type) {
		switch(type) {
		case QueueType.Builders:
			_builders.ShowQueueMessageHolder(false, L10NUtils.Localize("queue_building_finished"));
			break;
		case QueueType.Recruiters:
			_recruiters.ShowQueueMessageHolder(false, L10NUtils.Localize("queue_recruitment_finished"));
			break;
		case QueueType.Researchers:
			_researchers.ShowQueueMessageHolder(false, L10NUtils.Localize("queue_research_finished"));
			break;
		}
	}
}
