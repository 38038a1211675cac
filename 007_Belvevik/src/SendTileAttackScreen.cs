/*
 * Runs a Unity panel for sending a commander to a resource tile. InitUIFromCache unpacks the
 * world-map manager, target point and travel path and calls SetTarget. It creates a
 * SendTileAttackScreenMediator once, and that mediator feeds tile data into UpdateTile. Commander
 * picks arrive from the map commander bar through CommanderSelected. That method computes the
 * travel time, then RefreshAttackOptions decides which of the attack, swap, return and
 * choose-commander groups are shown. Button presses go out through the OnAttack and OnRecall
 * delegates. CleanUp unsubscribes from the bar and removes the mediator when the panel is
 * destroyed or returned to the cache.
 */
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.WorldMap;

public class SendTileAttackScreen : MediatedUi, IUIManaged
{
	[SerializeField] private UILabel _errorText;
	[SerializeField] private UIImageButton _closeButton;
	[SerializeField] private TweenGroup _showHideGroup;
	[SerializeField] private UILabel _title;

	[SerializeField] private GameObject _chooseCommanderGroup;

	[SerializeField] private GameObject _carryFilledGroup;
	[SerializeField] private SimpleProgressBar _carryFilled;

	[SerializeField] private UISprite _resourceIcon;
	[SerializeField] private UILabel _tileTitleLabel;
	[SerializeField] private UILabel _tileLevelLabel;
	[SerializeField] private UILabel _resQTYLabel;
	[SerializeField] private UILabel _resFillRateLabel;
	
	[SerializeField] private GameObject _occupied;
	[SerializeField] private GameObject _unoccupied;

	[SerializeField] private GameObject _foodImage;
	[SerializeField] private GameObject _oreImage;
	[SerializeField] private GameObject _silverImage;
	[SerializeField] private GameObject _stoneImage;
	[SerializeField] private GameObject _timberImage;

	[SerializeField] private SigilSpriteController _sigilController;
	[SerializeField] private UILabel _occupyingPlayerName;

	[SerializeField] private UILabel _occupyingCommanderName;
	[SerializeField] private UILabel _occupyingCommanderLvlQty;
	[SerializeField] private UILabel _occupyingArmyPointsQty;
	[SerializeField] private SimpleProgressBar _commanderArmyPointsProgress;
	
	[SerializeField] private UINetworkImageButton _tileAttackButton;
	[SerializeField] private UINetworkImageButton _returnCommanderButton;
	[SerializeField] private UINetworkImageButton _swapCommanderButton;
	[SerializeField] private GameObject _attackButtonGroup;
	[SerializeField] private GameObject _returnButtonGroup;
	[SerializeField] private GameObject _swapButtonGroup;

	[SerializeField] private UIEventListener _swapButtonEL;
	[SerializeField] private UIEventListener _attackButtonEL;
	[SerializeField] private UIEventListener _returnButtonEL;


	[SerializeField] private UILabel _attackTravelTimeLabel;
	[SerializeField] private UILabel _returnTravelTimeLabel;
	[SerializeField] private UILabel _swapTravelTimeLabel;

	[SerializeField] private GameObject _commanderDetailsColumnHolder;

	/// <summary>
	/// -1 means no commander has been auto-selected for an occupied tile yet; ResetUI sets it back
	/// to -1.
	/// </summary>
	private int _firstSelectedCommanderId = -1;
	private WorldMapManager _worldMapManager;
	private Tile _resourceTile;
	private HudCommandersBar _commandersRow;
	/// <summary>
	/// Holds a commander only while it can attack and a travel path is known; otherwise it is null
	/// and no attack can be sent.
	/// </summary>
	private CommanderData _idleCommanderSelected;
	private IUIStateManager _stateManager;
	public MapPoint TargetPoint
	{
		get
		{
			return _targetPoint;
		}
	}
	private TravelPath _travelPath;
	private MapPoint _targetPoint;
	/// <summary>
	/// Owner info for the current tile, used by the alliance check in AttackPressed; it is null for
	/// unoccupied tiles.
	/// </summary>
	private KingdomInfo _controllerInfo;
	
	public delegate void AttackTile(MapPoint point, int withCommanderId, TravelPath tp);
	public AttackTile OnAttack;
	
	public delegate void RecallCommander(int commanderId);
	public RecallCommander OnRecall;
	
	protected override void Awake()
	{
		base.Awake();
		_stateManager = ClientSingleton.Instance.UIStateManager;
		_title.text	= L10NUtils.Localize("send_attack");
		_attackButtonEL.onClick += AttackPressed;
		// The swap button runs the same attack flow as the attack button. Only the groups shown by
		// RefreshAttackOptions tell the two apart.
		_swapButtonEL.onClick += AttackPressed;
		_returnButtonEL.onClick += ReturnPressed;

		// When the bar is missing from the scene components, _commandersRow stays null. ResetUI
		// and CleanUp then skip every call to the bar.
		if (_stateManager != null && _stateManager.SceneComponents.ContainsKey("MapCommanderBar"))
		{
			_commandersRow = (HudCommandersBar) _stateManager.SceneComponents["MapCommanderBar"];
		}
		else
		{
			Logger.LogUi(LogLevel.WARN, "SendTileAttackScreen Awake: could not access MapCommanderBar");
		}
		
		UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
		// Starts the panel with every action button disabled and hidden before a target is known.
		ResetUI();
	}

	protected void OnCloseClick(GameObject go)
	{
		Close();
	}

	public void Close()
	{
		_stateManager.HideUI(gameObject);
	}

	public void TileMustHaveDepleted()
	{
	}

	public Tile GetResourceTile()
	{
		return _resourceTile;
	}

	public void SetTarget(MapPoint point, string targetName, int targetLevel, ResourceTypes resourceType, TravelPath path)
	{
		_targetPoint = point;
		_travelPath = path;
		// Passing true asks the commander bar to pick a commander that can attack, so a valid
		// attacker can be selected as soon as the target is set.
		ResetUI(true);

		// The sprite name comes from the enum name in lower case; for example, ResourceTypes.FOOD
		// gives "icon_28px_food".
		string resIcon = resourceType.ToString();
		Utilities.ChangeSprite(_resourceIcon, "icon_28px_" + resIcon.ToLower());
	}

	/// <summary>
	/// Called directly, or as the confirm callback of the shield popup; its GameObject argument is
	/// ignored. The attack goes out only when the stored commander can still attack and something
	/// listens on OnAttack. If nothing listens, the panel stays open without sound.
	/// </summary>
	private void ContinueWithAttack(GameObject go)
	{
		
		if (_idleCommanderSelected != null)
		{
			if (_idleCommanderSelected.CanAttack)
			{
				if (OnAttack != null)
				{
					OnAttack(_targetPoint, _idleCommanderSelected.Id, _travelPath);
					ClientSingleton.Instance.AudioManager.PlaySound(
						ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Attack_Button", typeof (AudioClip)) as AudioClip);
					// After sending, the selection and buttons are reset and the planned path is
					// cleared from the map before the panel closes.
					ResetUI();
					_worldMapManager.ClearPlannedPath();
					Close();
				}
			}
		}
	}
	
	void ResetNetworkButton(UINetworkImageButton button)
	{
		button.OnNetworkActivityComplete();
		button.SetState(UINetworkImageButton.State.kNormal);
	}

	/// <summary>
	/// Checks run in order: realm closing soon, then allied owner, then an active shield. The first
	/// two show an alert and put the attack and swap buttons back to normal so they can be pressed
	/// again.
	/// </summary>
	private void AttackPressed(GameObject go)
	{
		if (_worldMapManager.IsViewingRealmClosingSoon())
		{
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("cannot_attack"), L10NUtils.Localize("popup_cannot_attack_out_text"));
			ResetNetworkButton(_tileAttackButton);
			ResetNetworkButton(_swapCommanderButton);
			return;
		}
		
		// This blocks an attack on a tile held by a different kingdom in our own alliance. A tile
		// whose owner has our kingdom name passes. If owner info has not arrived, the check is
		// skipped.
		if (SettlementService.HasAlliance() && _controllerInfo != null)
		{
			if (_controllerInfo.Alliance == SettlementService.GetOurAllianceId()
				&& _controllerInfo.Name != SettlementService.GetKingdomName())
			{
				Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("cannot_attack"), L10NUtils.Localize("alliances_cant_attack_members"));
					ResetNetworkButton(_tileAttackButton);
					ResetNetworkButton(_swapCommanderButton);
				return;
			}
		}

		// With a shield active, a confirmation popup receives the remaining shield time and
		// ContinueWithAttack as its confirm action; otherwise the attack goes ahead at once.
		if (SettlementService.GetShieldTimeRemaining() > 0)
		{
			GameObject confirmPopup =
				_stateManager.InstantiateUI (
					"ShieldAttackPopup",
					SettlementService.GetShieldTimeRemaining(),
					(UIEventListener.VoidDelegate)ContinueWithAttack, false);
			_stateManager.ShowUI (confirmPopup);
		}
		else
		{
			ContinueWithAttack(null);
		}
	}

	/// <summary>
	/// Recalls the commander stationed on the current tile, so UpdateTile must have set
	/// _resourceTile before this button can work.
	/// </summary>
	private void ReturnPressed(GameObject button)
	{
		if (OnRecall != null)
		{
			OnRecall(_resourceTile.ConquerableTileData.CommanderId);
		}
	}

	private void SelectedComanderUpdated(CommanderData commanderData)
	{
		CommanderSelected(commanderData);
	}

	private void CommanderSelected(CommanderData commanderData)
	{
		bool isAttacking = false;

		if (commanderData == null)
		{
			_idleCommanderSelected = null;
			RefreshAttackOptions();
			return;
		}

		if (commanderData.CanAttack)
		{
			if (_travelPath != null)
			{
				_idleCommanderSelected = commanderData;
				isAttacking = true;
				// Travel time is based on the number of points in the planned path; for example, a
				// 12-point path passes 12. The same text is written to the attack, return and swap
				// labels.
				int travelPoints = _travelPath.Points.Count;
				long travelTimeMS = _idleCommanderSelected.TravelTimeMiliseconds(travelPoints, BType.RESOURCE_TILE, 
					ConquerableType.Resource);
				string attackText = string.Format(L10NUtils.Localize("send_attack_travel_time"),
					L10NUtils.LocalizeTime(travelTimeMS));
				
				_attackTravelTimeLabel.text = attackText;
				_returnTravelTimeLabel.text = attackText;
				_swapTravelTimeLabel.text = attackText;
			}
			else
			{
				_idleCommanderSelected = null;
			}
		}
		else
		{
			_idleCommanderSelected = null;
		}

		RefreshAttackOptions();
	}

	/// <summary>
	/// Derives button visibility from the tile state and the selected commander. With no tile, only
	/// the choose group shows. On an unoccupied tile with a valid commander, the attack group shows
	/// and the choose group hides. On our own tile, the attack group always hides, and the
	/// commander selected in the bar decides between return and swap.
	/// </summary>
	private void RefreshAttackOptions()
	{
		bool showAttack = (_resourceTile != null) && (_idleCommanderSelected != null) && _idleCommanderSelected.CanAttack;
		bool showSwap = showAttack;
		// Choose shows when there is no tile yet, or when no valid attacker is picked for a tile
		// we do not hold.
		bool showChoose = _resourceTile == null || (!showAttack && _resourceTile.ConquerableTileData.State != ConquerableTileState.OCCUPIEDBYME);

		if (_resourceTile != null)
		{
			if (_resourceTile.ConquerableTileData.State == ConquerableTileState.OCCUPIEDBYME)
			{
				showAttack = false;
				_title.text	= L10NUtils.Localize("conquerable_tiles_title_owned");

				// If the bar's selection is the commander already stationed here, only return
				// makes sense. A different commander that can attack gets swap instead, and with
				// none the choose group shows.
				if (_commandersRow.SelectedCommanderId == _resourceTile.ConquerableTileData.CommanderId)
				{
					_returnButtonGroup.SetActive(true);
					_returnCommanderButton.OnNetworkActivityComplete();
					_returnCommanderButton.SetState(UINetworkImageButton.State.kNormal);
					_swapButtonGroup.SetActive(false);
					_swapCommanderButton.OnNetworkActivityComplete();
					_swapCommanderButton.SetState(UINetworkImageButton.State.kNormal);
				}
				else
				{
					_returnButtonGroup.SetActive(false);
					_returnCommanderButton.OnNetworkActivityComplete();
					_returnCommanderButton.SetState(UINetworkImageButton.State.kNormal);
					_swapButtonGroup.SetActive(showSwap);
					if (!showSwap)
					{
						showChoose = true;
					}
					_swapCommanderButton.OnNetworkActivityComplete();
					_swapCommanderButton.SetState(UINetworkImageButton.State.kNormal);
				}
			}
			else if (_resourceTile.ConquerableTileData.State == ConquerableTileState.UNOCCUPIED)
			{
				_swapButtonGroup.SetActive(false);
				_returnButtonGroup.SetActive(false);
				_title.text	= L10NUtils.Localize("conquerable_tiles_title_send_army");
			}
			else if (_resourceTile.ConquerableTileData.State == ConquerableTileState.OCCUPIEDOTHER)
			{
				_swapButtonGroup.SetActive(false);
				_returnButtonGroup.SetActive(false);
				_title.text	= L10NUtils.Localize("conquerable_tiles_title_send_attack");
			}
		}

		// showAttack is decided only after the state branches, because holding the tile forces it
		// off even when a valid commander is picked.
		_tileAttackButton.SetState((showAttack ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled));
		_attackButtonGroup.SetActive(showAttack);
		_chooseCommanderGroup.SetActive(showChoose);
	}
	
	void ControllerInfoCallback(string userId, KingdomInfo kingdomInfo)
	{
		_controllerInfo = kingdomInfo;
	}

	/// <summary>
	/// Fills the panel from the tile's ResourceTileDescriptor, then recomputes the buttons. Because
	/// the mediator calls this repeatedly, each branch sets both the visible and hidden groups
	/// explicitly.
	/// </summary>
	public void UpdateTile(Tile details, int remainingTileResourceCount, float commanderFill)
	{
		_resourceTile = details;
		ResourceTileDescriptor conquerableTileResource = _resourceTile.ConquerableTileData.GetConquerableTileDescriptor<ResourceTileDescriptor>();

		_tileLevelLabel.text = string.Format(L10NUtils.Localize("level_difficulty_qty"), L10NUtils.LocalizeNumber(conquerableTileResource.Level));
		_resQTYLabel.text = L10NUtils.LocalizeNumber(remainingTileResourceCount);

		if (_resourceTile.ConquerableTileData.State != ConquerableTileState.UNOCCUPIED)
		{
		
			_occupied.SetActive(true);
			_unoccupied.SetActive(false);
		
			if (_resourceTile.ConquerableTileData.State == ConquerableTileState.OCCUPIEDBYME)
			{
				// The stationed commander is selected in the bar only the first time, or when the
				// stationed commander changes. Later refreshes therefore do not override a
				// different commander the player picked.
				if (_firstSelectedCommanderId == -1 || _firstSelectedCommanderId != _resourceTile.ConquerableTileData.CommanderId)
				{
					_commandersRow.SelectCommander(_resourceTile.ConquerableTileData.CommanderId, true);
					_firstSelectedCommanderId = _resourceTile.ConquerableTileData.CommanderId;
				}
				
				_carryFilledGroup.SetActive(true);
				_carryFilled.Progress = commanderFill;
				// Approximately treats a fill that is 1 within float error as full, so a full
				// carry shows the "filled" text instead of the hourly rate.
				if (Mathf.Approximately(commanderFill, 1))
				{
					_resFillRateLabel.text = L10NUtils.Localize("conquerable_tiles_filled_carry");
				}
				else
				{
					_resFillRateLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), L10NUtils.LocalizeNumber(conquerableTileResource.Rate));
				}
			}
			else
			{
				_carryFilledGroup.SetActive(false);
				// For tiles held by others, a remaining count of 0 shows the depleted text instead
				// of the rate.
				if (remainingTileResourceCount == 0)
				{
					_resFillRateLabel.text = L10NUtils.Localize("conquerable_tiles_depleted");
				}
				else
				{
					_resFillRateLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), L10NUtils.LocalizeNumber(conquerableTileResource.Rate));
				}
			}

			// Clearing first keeps stale owner info from an earlier tile out of the alliance
			// check. The name below is used only if the info is already set when Request returns;
			// otherwise it shows empty.
			_controllerInfo = null;
			KingdomInfoService.Request(_resourceTile.ConquerableTileData.UserId, ControllerInfoCallback, false);

			string dispName = string.Empty;
			if (_controllerInfo != null)
			{
				dispName = _controllerInfo.Name;
			}

			_sigilController.SetupSigilOwner(_resourceTile.ConquerableTileData.UserId, dispName, true);
			_occupyingPlayerName.text = dispName;
			
			// The localization key is built from the commander id; for example, id 7 gives
			// "commander_name_CMD_7".
			_occupyingCommanderName.text  = L10NUtils.Localize("commander_name_CMD_"+_resourceTile.ConquerableTileData.CommanderId);
			_occupyingCommanderLvlQty.text = L10NUtils.LocalizeNumber(conquerableTileResource.CommanderLevel);

			_occupyingArmyPointsQty.text = L10NUtils.LocalizeNumber(conquerableTileResource.CommanderAp);
			int armyPoints = conquerableTileResource.CommanderAp;
			_commanderArmyPointsProgress.Progress = (armyPoints > 0) ? 
				Mathf.Min(1f, (float)conquerableTileResource.CommanderAp / (float)conquerableTileResource.CommanderAp) : 0.0f;
		}
		else
		{
			// Unoccupied tiles have no owner, so the alliance check in AttackPressed is skipped
			// for them.
			_controllerInfo = null;
			_carryFilledGroup.SetActive(true);
			_occupied.SetActive(false);
			_unoccupied.SetActive(true);
			if (remainingTileResourceCount == 0)
			{
				_resFillRateLabel.text = L10NUtils.Localize("conquerable_tiles_depleted");
			}
			else
			{
				_resFillRateLabel.text = string.Format(L10NUtils.Localize("rate_per_hour"), L10NUtils.LocalizeNumber(conquerableTileResource.Rate));
			}
		}
		
		// For the five listed resources, exactly one image is active and the icon and title match.
		// Any other resource type leaves the images as they were.
		if (conquerableTileResource.Resource == ResourceTypes.FOOD)
		{
			Utilities.ChangeSprite(_resourceIcon, "icon_28px_food");
			_tileTitleLabel.text = L10NUtils.Localize("conquerable_tile_food");
			_foodImage.SetActive(true);
			_timberImage.SetActive(false);
			_oreImage.SetActive(false);
			_silverImage.SetActive(false);
			_stoneImage.SetActive(false);
		}
		else if (conquerableTileResource.Resource == ResourceTypes.TIMBER)
		{
			Utilities.ChangeSprite(_resourceIcon, "icon_28px_timber");
			_tileTitleLabel.text = L10NUtils.Localize("conquerable_tile_timber");
			_foodImage.SetActive(false);
			_timberImage.SetActive(true);
			_oreImage.SetActive(false);
			_silverImage.SetActive(false);
			_stoneImage.SetActive(false);
		}
		else if (conquerableTileResource.Resource == ResourceTypes.ORE)
		{
			Utilities.ChangeSprite(_resourceIcon, "icon_28px_ore");
			_tileTitleLabel.text = L10NUtils.Localize("conquerable_tile_ore");
			_foodImage.SetActive(false);
			_timberImage.SetActive(false);
			_oreImage.SetActive(true);
			_silverImage.SetActive(false);
			_stoneImage.SetActive(false);
		}
		else if (conquerableTileResource.Resource == ResourceTypes.SILVER)
		{
			Utilities.ChangeSprite(_resourceIcon, "icon_28px_silver");
			_tileTitleLabel.text = L10NUtils.Localize("conquerable_tile_silver");
			_foodImage.SetActive(false);
			_timberImage.SetActive(false);
			_oreImage.SetActive(false);
			_silverImage.SetActive(true);
			_stoneImage.SetActive(false);
		}
		else if (conquerableTileResource.Resource == ResourceTypes.STONE)
		{
			Utilities.ChangeSprite(_resourceIcon, "icon_28px_stone");
			_tileTitleLabel.text = L10NUtils.Localize("conquerable_tile_stone");
			_foodImage.SetActive(false);
			_timberImage.SetActive(false);
			_oreImage.SetActive(false);
			_silverImage.SetActive(false);
			_stoneImage.SetActive(true);
		}

		RefreshAttackOptions();
	}

	/// <summary>
	/// Expects at least six args in a fixed order: manager, point, name, level, resource type and
	/// path. args[4] is unboxed as int and converted to ResourceTypes. The mediator is created only
	/// once, so a panel reused from the cache keeps its existing mediator.
	/// </summary>
	public void InitUIFromCache(params object[] args)
	{
		if (args.Length < 6)
		{
			Logger.LogUi(LogLevel.ERROR, string.Format("InitUIFromCache for SendTileAttackScreen requires all the args describing the target to open"));
			return;
		}

		// Both progress bars start at 0, so values from an earlier target do not show before the
		// first refresh.
		_commanderArmyPointsProgress.Progress = 0f;
		_carryFilled.Progress = 0f;

		_worldMapManager = (WorldMapManager)args[0];

		SetTarget((MapPoint)args[1], (string)args[2], (int)args[3], (ResourceTypes)((int)args[4]), (TravelPath)args[5]);
		if (_mediator == null)
		{
			_mediator = new SendTileAttackScreenMediator(this);
			UpdateInterval = 1;
		}
	}

	/// <summary>
	/// Clears both selection fields and disables and hides all three action buttons.
	/// RefreshAttackOptions then turns on whatever the current tile allows. The bar calls pass
	/// false here, while CleanUp makes the same calls with true.
	/// </summary>
	void ResetUI(bool autoSelect = false)
	{
		_idleCommanderSelected = null;
		_firstSelectedCommanderId = -1;
		
		if (_commandersRow != null)
		{
			_commandersRow.SuscribeCommanderSelect(CommanderSelected, false);
			_commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, false);
			if (autoSelect)
			{
				_commandersRow.SelectValidAttackCommander();
			}
		}
		
		_tileAttackButton.OnNetworkActivityComplete();
		_tileAttackButton.SetState(UINetworkImageButton.State.kDisabled);
		_attackButtonGroup.SetActive(false);
		_returnCommanderButton.OnNetworkActivityComplete();
		_returnCommanderButton.SetState(UINetworkImageButton.State.kDisabled);
		_returnButtonGroup.SetActive(false);
		_swapCommanderButton.OnNetworkActivityComplete();
		_swapCommanderButton.SetState(UINetworkImageButton.State.kDisabled);
		_swapButtonGroup.SetActive(false);
		
		RefreshAttackOptions();
	}

	public void ShowUI(OnAnimationCompleted callback)
	{
		_showHideGroup.onFinished = new TweenGroup.AllTweensCompleted(callback);
		_showHideGroup.Play(true);
	}

	public void HideUI(OnAnimationCompleted callback)
	{
		// Hiding releases the map's zoom lock to the centre before the hide tween plays.
		MapTouchCapture.LockZoomToCentre = false;
		_showHideGroup.onFinished = new TweenGroup.AllTweensCompleted(callback);
		_showHideGroup.Play(false);
	}

	protected override void OnDestroy()
	{
		CleanUp();
		base.OnDestroy ();
	}

	/// <summary>
	/// Shared by OnDestroy and ReturnUIToCache. It unsubscribes the two bar handlers, clears the
	/// bar's selection so no commander stays highlighted, and removes the mediator.
	/// </summary>
	void CleanUp()
	{
		if (_commandersRow != null)
		{
			_commandersRow.SuscribeCommanderSelect(CommanderSelected, true);
			_commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, true);
			_commandersRow.ClearSelectedCommander();
		}
		
		RemoveMediator();
	}
	
	public void ReturnUIToCache ()
	{
		CleanUp();
	}
}
