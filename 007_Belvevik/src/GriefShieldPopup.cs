/*
 * Shows who attacked and how long the shield lasts. InitUIFromCache takes a battle id from args[0]
 * and gets that report from the mediator created in Awoken. SetData then takes the countdown from
 * the mediator and asks KingdomInfoService for the attacker's kingdom, whose reply fills in the
 * name and crest. Update then counts the stored time down by each frame's elapsed milliseconds and
 * relabels it.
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

public class GriefShieldPopup : MediatedUi, IUIManaged {
	[SerializeField]
	private UILabel _attackerName;
	[SerializeField]
	private SigilSpriteController _attackerCrest;
	[SerializeField]
	private UISprite _attackerCrestSprite;
	[SerializeField]
	private UIImageButton _viewReport;
	[SerializeField]
	private UIImageButton _closeButton;
	[SerializeField]
	private UILabel _timeRemaining;
	[SerializeField]
	private float _crestHeight;
	[SerializeField]
	private TweenGroup _showHideTween;
	
	private long _shieldTimeLeft;
	private string _userId;
	private string _battleId;
	private IUIStateManager _stateManager;
	protected override void Awoken(){
		base.Awoken();
		_mediator = new GriefShieldMediator();
		_stateManager = ClientSingleton.Instance.UIStateManager;
		UIEventListener.Get(_viewReport.gameObject).onClick += ViewReportClicked;
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClicked;
	}

	private void ViewReportClicked(GameObject go){
		GameObject obj = _stateManager.InstantiateUI("BattleReport", _battleId);
		_stateManager.ShowUI(obj);
	}

	private void OnCloseClicked(GameObject go){
		_stateManager.HideUI(gameObject);
	}

	/// <summary>
	/// Callback for the kingdom lookup; the crest sprite is rescaled to _crestHeight after the
	/// sigil is set up.
	/// </summary>
	private void GotAttackInfo(string userId, KingdomInfo kingdomInfo){
		_attackerName.text = kingdomInfo.Name;
		_attackerCrest.SetupSigilOwner(userId, kingdomInfo.Name, true);
		Utilities.ScaleCrest(_attackerCrestSprite, _crestHeight);
	}

	private void SetData(BattleReport report){
		// The name is blanked first, so a previous attacker's name does not show while the lookup
		// is pending.
		_attackerName.text = string.Empty;
		_shieldTimeLeft = (_mediator as GriefShieldMediator).GetTimeRemaining();
		_timeRemaining.text = L10NUtils.LocalizeTime(_shieldTimeLeft);

		KingdomInfoService.Request(report.AttackerId, GotAttackInfo);
	}

	void Update(){
		// The frame time in seconds becomes whole milliseconds through a truncating cast, so a
		// 0.0169 s frame subtracts 16.
		int deltaMs = (int)(Time.deltaTime * 1000);
		_shieldTimeLeft -= deltaMs;
		_timeRemaining.text = L10NUtils.LocalizeTime(_shieldTimeLeft);
	}

	public void InitUIFromCache(params object[] args){
		// With no args nothing is set, and the popup keeps whatever it showed before.
		if(args.Length > 0){
			_battleId = (string)args[0];
		}else{
			return;
		}
		SetData((_mediator as GriefShieldMediator).GetReport(_battleId));
	}

	public void ShowUI(OnAnimationCompleted callback){
		// The caller's callback is rebuilt from its target and method as the tween group's
		// delegate type, so it fires when the show tweens finish.
		_showHideTween.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),callback.Target,callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(true);
	}
	
	public void HideUI(OnAnimationCompleted callback){
		_showHideTween.onFinished = System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted),callback.Target,callback.Method) as TweenGroup.AllTweensCompleted;
		_showHideTween.Play(false);
	}
	
	public void ReturnUIToCache(){}
}
