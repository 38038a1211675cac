/*
 * A level-up panel that shows a gold reward and a level, and loads an advisor texture through the
 * asset bundle manager. On a button click it asks SettlementService to handle the settlement
 * state, and raises the province level-up accepted event on success. InitUIFromCache wires the
 * click and map listeners, and ReturnUIToCache unwires them and unloads the textures, so the two
 * calls must be paired each time the panel is reused. When the map reports a province move, the
 * panel hides itself through the UI state manager.
 */
using UnityEngine;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Events.Server;


public class LevelupToProvince : MediatedUi, IUIManaged
{
	public delegate void ProvinceMoveCallback(int newProvince);

	[SerializeField] private UINetworkImageButton _button;
	[SerializeField] private UILabel _goldAmountLabel;
	[SerializeField] private UILabel _levelLabel;
	[SerializeField] private UITexture _advisorTexture;

	private Texture2D _bgTex1 = null;
	private Texture2D _bgTex2 = null;
	private Texture2D _advisorTex;
	private IUIStateManager _stateManager;

	protected override void Awoken()
	{
		//Needs to be set by code instead of inspector to work properly
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_button.useNetworkTimeout = false;
	}

	private void PremiumClicked(GameObject go)
	{
		// The error callback is empty, so a failed request leaves the panel open and the accepted
		// event is not raised.
		SettlementService.HandleState(
			new CallbackContainer<int>(
				item =>
				{
					LevelProgression.TriggerOnProvinceLevelupAccepted();
				},
				error =>
				{
				}
			)
		);
	}

	private void SetData(int goldAmount, int level)
	{
		// Example: goldAmount 500 gives the localized number, a space, then the localized reward
		// text, all passed through MyExtensions.ToUpperDigit.
		_goldAmountLabel.text = MyExtensions.ToUpperDigit(string.Format("{0} " + L10NUtils.Localize("leaderboards_screen_gold_reward"), L10NUtils.LocalizeNumber(goldAmount)));
		_levelLabel.text = L10NUtils.LocalizeNumber(level);
		
	}

	public void InitUIFromCache(params object[] args)
	{
		// Expects args[0] as gold and args[1] as level, both boxed ints. With fewer args nothing
		// is wired, and a value that is not an int throws on the cast.
		if (args.Length < 2)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.VERBOSE, string.Format("LevelUp::InitUIFromCache() Not enough args recevied"));
			return;
		}


		UIEventListener.Get(_button.gameObject).onClick -= PremiumClicked;
		UIEventListener.Get(_button.gameObject).onClick += PremiumClicked;

		var goldAmmount = (int) args[0];
		var level = (int) args[1];
		SetData(goldAmmount, level);

		// Resets the button to its normal state each time the panel is reused from cache.
		_button.ForceState(UINetworkImageButton.State.kNormal);
		_button.OnNetworkActivityComplete();

		_advisorTexture.enabled = true;
		_advisorTex =
			ClientSingleton.Instance.AssetBundleManager.LoadAsset("commanderImages/advisor_bust_01", typeof (Texture2D)) as
				Texture2D;
		_advisorTexture.mainTexture = _advisorTex;

		MapEvents.OnMovedUpProvince -= OnMovedUpProvince;
		MapEvents.OnMovedUpProvince += OnMovedUpProvince;
	}

	public void ShowUI(OnAnimationCompleted callback)
	{

	}

	public void HideUI(OnAnimationCompleted callback)
	{

	}

	public void ReturnUIToCache()
	{
		// Unsubscribing here stops a cached, hidden panel from calling HideUI on a later province
		// move.
		MapEvents.OnMovedUpProvince -= OnMovedUpProvince;
		_advisorTexture.enabled = false;
		if (_advisorTex != null)
		{
			ClientSingleton.Instance.AssetBundleManager.UnloadAsset(_advisorTex);
		}

		if (_bgTex1 != null)
		{
			Resources.UnloadAsset(_bgTex1);
		}

		if (_bgTex2 != null)
		{
			Resources.UnloadAsset(_bgTex2);
		}

		_bgTex1 = null;
		_bgTex2 = null;
		_advisorTex = null;

		_button.OnNetworkActivityComplete();
		// Mirrors the subscription in InitUIFromCache so that a reused panel keeps a single click
		// handler.
		UIEventListener.Get(_button.gameObject).onClick -= PremiumClicked;
	}

	private void OnMovedUpProvince()
	{
		_stateManager.HideUI(gameObject);
	}
}
