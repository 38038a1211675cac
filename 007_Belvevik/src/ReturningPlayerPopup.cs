/*
 * Returning-player shield popup. Each InitUIFromCache creates and registers a new
 * ReturningPlayerMediator and takes the remaining shield time from it. Update then lowers that
 * value by each frame's elapsed milliseconds and relabels it. ReturnUIToCache removes the
 * mediator, and show and hide play the tween group.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using Belvevik.Lumberjack;

using UnityEngine;

public class ReturningPlayerPopup : MediatedUi, IUIManaged {
	[SerializeField]
	private UIImageButton _closeButton;
	[SerializeField]
	private UILabel _timeRemaining;
	[SerializeField]
	private TweenGroup _showHideTween;
	
	private long _shieldTimeLeft;
	private IUIStateManager _stateManager;

	protected override void Awake(){
		base.Awake();
		_stateManager = ClientSingleton.Instance.UIStateManager;
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClicked;
	}

	private void OnCloseClicked(GameObject go){
		_stateManager.HideUI(gameObject);
	}

	void Update(){
		// The truncating cast means a 0.0169 s frame subtracts 16 ms.
		int deltaMs = (int)(Time.deltaTime * 1000);
		_shieldTimeLeft -= deltaMs;
		_timeRemaining.text = L10NUtils.LocalizeTime(_shieldTimeLeft);
	}

	public void InitUIFromCache(params object[] args){
		// A new mediator is made on each init, and RemoveMediator in ReturnUIToCache is its
		// counterpart.
		_mediator = new ReturningPlayerMediator();
		_mediator.RegisterEvents();

		_shieldTimeLeft = (_mediator as ReturningPlayerMediator).GetTimeRemaining();
	}

	public void ShowUI(OnAnimationCompleted callback){
		_showHideTween.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),callback.Target,callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(true);
	}
	
	public void HideUI(OnAnimationCompleted callback){
		_showHideTween.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),callback.Target,callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(false);
	}
	
	public void ReturnUIToCache(){
		RemoveMediator();
	}
}
