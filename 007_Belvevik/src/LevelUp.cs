/*
 * Level-up reward popup. InitUIFromCache takes the gold amount and new level as ints, writes them
 * as localized numbers, and resets the collect button. Clicking that button only hides the popup.
 * Show and hide play a tween group in either direction and forward the caller's callback.
 */
using UnityEngine;

using Belvevik.Kotr.Services;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;

public class LevelUp : MediatedUi, IUIManaged {
	[SerializeField]
	private UILabel _goldAmountLabel;
	[SerializeField]
	private UILabel _levelLabel;
	
	public UINetworkImageButton _collectPremium;
	
	[SerializeField]
	private TweenGroup _showHideTween;
	private IUIStateManager _stateManager;

	protected override void Awoken(){
		UIEventListener.Get(_collectPremium.gameObject).onClick += PremiumClicked;
		_stateManager = ClientSingleton.Instance.UIStateManager;
	}
	
	private void PremiumClicked(GameObject go){
		_stateManager.HideUI(gameObject);
	}

	private void SetData(int goldAmount, int level){

		// The localized number comes first, then the localized reward phrase; for example, 500
		// gives "500 " followed by that phrase. ToUpperDigit is applied to the combined text.
		_goldAmountLabel.text = string.Format("{0} " + L10NUtils.Localize("leaderboards_screen_gold_reward"), L10NUtils.LocalizeNumber(goldAmount)).ToUpperDigit();
		var levelPerfix = L10NUtils.LocalizeNumber(level);
		_levelLabel.text = levelPerfix;
	}

	public void InitUIFromCache(params object[] args) {
		// With fewer than two args, the error is logged and the labels from the last showing stay.
		if(args.Length < 2){
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.ERROR, string.Format("LevelUp::InitUIFromCache() Not enough args recevied"));
			return;
		}
		
		int goldAmount = (int)args[0];
		int level = (int)args[1];
		
		SetData(goldAmount, level);
		
		// The button is forced to its normal state and its network activity is ended, so a reused
		// popup does not keep a state left over from an earlier showing.
		_collectPremium.ForceState(UINetworkImageButton.State.kNormal);
		_collectPremium.OnNetworkActivityComplete();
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
		_collectPremium.OnNetworkActivityComplete();
	}
}
