using Belvevik.Shared.UI;
using UnityEngine;

/// <summary>
/// The notification bubble of the quest button. Its mediator follows the current objective:
/// SetData picks the bubble state (0 plain, 1 the current quest is complete and its reward waits)
/// and QuestComplete plays the completion animation.
/// </summary>
public class QuestNotifications : MediatedUi
{
	/// <summary>
	/// One object per bubble state; only the one of the current state is active.
	/// </summary>
	[SerializeField]
	private GameObject[] _states;
	[SerializeField]
	private TweenGroup _questCompleteTween;

	protected override void Awoken()
	{
		base.Awoken();
		_mediator = new QuestNotificationsMediator(this);
		_mediator.RegisterEvents();
	}

	public void SetData(int state)
	{
		for (int i = 0; i < _states.Length; i++)
		{
			_states[i].SetActive(i == state);
		}
	}

	public void QuestComplete()
	{
		_questCompleteTween.Play(true);
	}
}
