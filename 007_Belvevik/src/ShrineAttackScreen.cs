/*
 * Shows a panel for sending a commander to attack a shrine or realm-tower tile on the world map.
 * InitUIFromCache stores the map manager, target tile, travel path and tower flag, and creates the
 * mediator. UpdateTile then fills the title, buff text and owner data, and auto-selects a
 * commander once after each reset. Selection events from the commander bar go through
 * CommanderSelected into RefreshAttackOptions, which picks a ScreenState for SetState and enables
 * or disables the three attack buttons together. AttackPressed checks realm closing, alliance
 * membership and shield time before ContinueWithAttack raises OnAttack and closes the screen.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class ShrineAttackScreen : MediatedUi, IUIManaged
{
    [SerializeField]
    private UIImageButton _closeButton;

    [SerializeField]
    private UILabel _title;

    /// <summary>
    /// The three attack buttons belong to different layouts, all call AttackPressed, and are always
    /// set to the same state.
    /// </summary>
    [SerializeField]
    private UINetworkImageButton _tileAttackButton;

    [SerializeField]
    private UINetworkImageButton _tileAttackButton2;

    [SerializeField]
    private UINetworkImageButton _tileAttackButton3;

    /// <summary>
    /// The three travel-time labels always show identical text and are shown or hidden together.
    /// </summary>
    [SerializeField]
    private UILabel _attackTravelTimeLabel;

    [SerializeField]
    private UILabel _attackTravelTimeLabel2;

    [SerializeField]
    private UILabel _attackTravelTimeLabel3;

    [SerializeField]
    private UIEventListener _viewPlayerButton;

    [SerializeField]
    private UIEventListener _viewShrinesButton;

    [SerializeField]
    private UISprite _mainTowerSprite;

    [SerializeField]
    private UISprite _gateHouseSprite;

    [SerializeField]
    private UILabel _towerCantAttack;

    [SerializeField]
    private UILabel _towerCantAttackUnoccupied;

    [SerializeField]
    private GameObject _towerExtra;

    [SerializeField]
    private GameObject _shrineExtra;

    [SerializeField]
    private UISprite _backgroundImage;

    /// <summary>
    /// Holds two background heights: x is used outside tower mode, y in tower mode (see ResetUI).
    /// </summary>
    [SerializeField]
    private Vector2 _backgroundSizes;

    [SerializeField]
    private UILabel _levelRangeLabel;

    [SerializeField]
    private UILabel _levelRangeLabel2;

    [SerializeField]
    private UILabel _levelRangeLabel3;

    [SerializeField]
    private UILabel _playerLabel;

    [SerializeField]
    private UILabel _allianceLabel;

    [SerializeField]
    private UILabel _effectLabel;

    [SerializeField]
    private GameObject _mine;

    [SerializeField]
    private GameObject _mineSwap;

    [SerializeField]
    private GameObject _occupiedOutOfRange;

    [SerializeField]
    private GameObject _occupiedInfo;

    [SerializeField]
    private GameObject _occupiedAttack;

    [SerializeField]
    private GameObject _playerLabelObj;

    [SerializeField]
    private GameObject _allianceHolder;

    [SerializeField]
    private GameObject _allianceOwnObj;

    [SerializeField]
    private GameObject _allianceOtherObj;

    [SerializeField]
    private GameObject _commanderViewPos;

    /// <summary>
    /// Created in Awake from the HUDCommanderStatusButton prefab under _commanderViewPos; shows the
    /// commander holding an occupied tile.
    /// </summary>
    private HUDCommanderStatusButton _commanderView;

    [SerializeField]
    private GameObject _unoccupiedHolder;

    [SerializeField]
    private GameObject _unoccupiedHolderAttack;

    [SerializeField]
    private GameObject _unoccupiedHolderOutOfRange;

    [SerializeField]
    private GameObject _occupiedHolder;

    [SerializeField]
    private TweenGroup _showHideTween;

    [SerializeField]
    private GameObject _commanderDetailsColumnHolder;

    [SerializeField]
    private SigilSpriteController _sigilController;

    [SerializeField]
    private SigilSpriteController _sigilController2;

    /// <summary>
    /// Set from args[4] in InitUIFromCache; switches the background, the extra objects and the
    /// realm-tower attack check.
    /// </summary>
    private bool _towerMode;

    private WorldMapManager _worldMapManager;

    /// <summary>
    /// The tile being attacked; ResetUI in tower mode and CommanderSelected dereference it, so it
    /// must be set before they run with those paths.
    /// </summary>
    private Tile _conqTile;

    private HudCommandersBar _commandersRow;

    private CommanderData _idleCommanderSelected;

    private IUIStateManager _stateManager;

    private TravelPath _travelPath;

    private MapPoint _targetPoint;

    /// <summary>
    /// Owner of the tile as reported to ShrineCallbacks; UpdateTile clears it, so until the
    /// callback fills it again ViewPlayer does nothing and AttackPressed skips the alliance check.
    /// </summary>
    private KingdomInfo _controllerInfo;

    /// <summary>
    /// -1 means no automatic selection has happened since the last ResetUI.
    /// </summary>
    private int _firstSelectedCommanderId = -1;

    public MapPoint TargetPoint
    {
        get
        {
            return _targetPoint;
        }
    }

    /// <summary>
    /// Does nothing when the requested state equals State, so repeated refreshes every tick don't
    /// toggle objects. Each case sets the four holders and the sub-objects of its layout; the two
    /// tower warning labels are set after the switch, so each is visible only while its own state
    /// is current.
    /// </summary>
    private void SetState(ScreenState state)
    {
        if (state != State)
        {
            bool setCantAttackTower = false;
            bool setCantAttackTowerUnoccupied = false;

            switch (state)
            {
                //hide all screen elements
                case ScreenState.None:
                {
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(false);
                    break;
                }

                //display unoccupied tile screen
                case ScreenState.Unoccupied:
                {
                    _unoccupiedHolder.SetActive(true);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(false);

                    break;
                }

                case ScreenState.UnoccupiedOutOfRange:
                {
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(true);
                    _occupiedHolder.SetActive(false);

                    break;
                }

                case ScreenState.UnoccupiedAttack:
                {
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(true);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(false);

                    break;
                }

                //display occupied tile screen
                case ScreenState.Occupied:
                {
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(true);

                    _occupiedInfo.SetActive(true);
                    _occupiedOutOfRange.SetActive(false);
                    _occupiedAttack.SetActive(false);

                    _mine.SetActive(false);
                    _mineSwap.SetActive(false);

                    _viewPlayerButton.gameObject.SetActive(true);

                    break;
                }

                case ScreenState.OccupiedButCantAttack:
                {
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(true);

                    _occupiedInfo.SetActive(false);
                    _occupiedOutOfRange.SetActive(true);
                    _occupiedAttack.SetActive(false);

                    _mineSwap.SetActive(false);

                    _viewPlayerButton.gameObject.SetActive(true);

                    break;
                }

                case ScreenState.OccupiedAttack:
                {
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(true);

                    _occupiedInfo.SetActive(false);
                    _occupiedOutOfRange.SetActive(false);
                    _occupiedAttack.SetActive(true);

                    _mine.SetActive(false);
                    _mineSwap.SetActive(false);

                    _viewPlayerButton.gameObject.SetActive(true);

                    break;
                }

                case ScreenState.Mine:
                {
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(true);
                    _levelRangeLabel3.enabled = true;

                    _occupiedInfo.SetActive(true);
                    _occupiedOutOfRange.SetActive(false);
                    _occupiedAttack.SetActive(false);

                    _mine.SetActive(true);
                    _mineSwap.SetActive(false);

                    _viewPlayerButton.gameObject.SetActive(false);

                    break;
                }

                case ScreenState.MineSwapButton:
                {
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(true);
                    _levelRangeLabel3.enabled = false;

                    _occupiedInfo.SetActive(false);
                    _occupiedOutOfRange.SetActive(false);
                    _occupiedAttack.SetActive(false);

                    _mine.SetActive(true);
                    _mineSwap.SetActive(true);

                    _viewPlayerButton.gameObject.SetActive(false);

                    break;
                }

                // Changes only the occupied sub-objects and leaves the holders as the previous
                // state set them.
                case ScreenState.CantAttackTower:
                {
                    setCantAttackTower = true;
                    _occupiedOutOfRange.SetActive(false);
                    _occupiedInfo.SetActive(false);
                    _occupiedAttack.SetActive(false);
                    break;
                }

                case ScreenState.CantAttackTowerUnoccupied:
                {
                    setCantAttackTowerUnoccupied = true;
                    _unoccupiedHolder.SetActive(false);
                    _unoccupiedHolderAttack.SetActive(false);
                    _unoccupiedHolderOutOfRange.SetActive(false);
                    _occupiedHolder.SetActive(false);
                    break;
                }
            }
            _towerCantAttack.gameObject.SetActive(setCantAttackTower);
            _towerCantAttackUnoccupied.gameObject.SetActive(setCantAttackTowerUnoccupied);
            State = state;
        }
    }

    /// <summary>
    /// Fills the shared sprite table, wires the buttons, creates the commander view and looks up
    /// the commander bar before the first ResetUI.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // The table is static, so it is filled by the first instance only; the four wall types
        // share one sprite name.
        if (_shrineSpriteHeld == null)
        {
            _shrineSpriteHeld = new Dictionary<ShrineTypes, string>();
            _shrineSpriteHeld.Add(ShrineTypes.OPPRESSION, "shrine_abolition_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.DAMNED, "shrine_damned_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.FAITH, "shrine_life_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.FIRE, "shrine_fire_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.HASTE, "shrine_wind_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.PROTECTION, "shrine_protection_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.STRENGTH, "shrine_strength_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.TOWER, "realm_tower_center");
            _shrineSpriteHeld.Add(ShrineTypes.NW_WALL, "realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.SE_WALL, "realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.SW_WALL, "realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.NE_WALL, "realm_tower_small");
        }

        _stateManager = ClientSingleton.Instance.UIStateManager;
        _title.text = L10NUtils.Localize("send_attack");
        _tileAttackButton.GetComponent<UIEventListener>().onClick += AttackPressed;
        _tileAttackButton2.GetComponent<UIEventListener>().onClick += AttackPressed;
        _tileAttackButton3.GetComponent<UIEventListener>().onClick += AttackPressed;
        _viewPlayerButton.onClick += ViewPlayer;
        _viewShrinesButton.onClick += ViewShrines;
        _commanderView = Utilities.InstantiatePrefab("HUDCommanderStatusButton", _commanderViewPos, true).GetComponent<HUDCommanderStatusButton>();
        _commanderView.Selectable = false;
        // Without a "MapCommanderBar" scene component _commandersRow stays null and a warning is
        // logged; ResetUI and CleanUp check for null, but the selection calls elsewhere do not.
        if (_stateManager != null && _stateManager.SceneComponents.ContainsKey("MapCommanderBar"))
        {
            _commandersRow = (HudCommandersBar)_stateManager.SceneComponents["MapCommanderBar"];
        }
        else
        {
            Belvevik.Lumberjack.Logger.LogUi(LogLevel.WARN, "ShrineAttackScreen Awake: could not access MapCommanderBar");
        }
        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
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

    /// <summary>
    /// Appends one buff's localized name and value to label, followed by a blank line. Shield buffs
    /// use a localized value text; others print Value as a percent, e.g. 0.5 gives ": +50%" and
    /// -0.25 gives ": -25%", wrapped in an NGUI colour tag.
    /// </summary>
    public static void SetBuffText(BuffInfo b, ref string label)
    {
        string text = "buff_shrine_name_" + b.GetBuffLocalizationId2();
        label = label + L10NUtils.Localize(text);
        if (b.ValueType == BuffValueTypes.GIVE_SHIELD)
        {
            label = label + " [87d700]" + L10NUtils.Localize(text + "_value") + "[-]\n\n";
        }
        else
        {
            // The plus sign is added only for positive values; a negative value carries its own
            // minus sign, and zero gets neither.
            label = label + ": [87d700]" + ((b.Value > 0f) ? "+" : string.Empty) + b.Value * 100f + "%[-]\n\n";
        }
    }

    /// <summary>
    /// Picks one of three localized range formats. A MinLevel of 0 drops the lower number, and a
    /// MaxLevel above 900 drops the upper one. Examples: 0/950 gives an empty string, 0/20 the
    /// "lessthan" form with 20, 15/950 the "plus" form with 15, and 10/20 the "between" form.
    /// </summary>
    private string GetLevelRangeString(ShrineTileData data)
    {
        if (data.MinLevel == 0 && data.MaxLevel > 900)
        {
            return string.Empty;
        }

        if (data.MinLevel == 0)
        {
            return string.Format(L10NUtils.Localize("shrine_level_range_lessthan"), data.MaxLevel);
        }
        if (data.MaxLevel > 900)
        {
            return string.Format(L10NUtils.Localize("shrine_level_range_plus"), data.MinLevel);
        }

        return string.Format(L10NUtils.Localize("shrine_level_range_between"), data.MinLevel, data.MaxLevel);
    }

    /// <summary>
    /// Callback for RequestShrineData. It stores the owner and shows both sigils and the player
    /// name only when both kingdom info and a user id are present. The alliance block shows either
    /// the own-alliance or the other-alliance object, depending on whether that alliance contains
    /// the player.
    /// </summary>
    private void ShrineCallbacks(string userId, KingdomInfo kingdomInfo, Belvevik.Kotr.Model.Info.AllianceInfo allianceInfo)
    {
        _controllerInfo = kingdomInfo;
        if (kingdomInfo != null && !string.IsNullOrEmpty(userId))
        {
            _sigilController.gameObject.SetActive(true);
            _sigilController.SetupSigilOwner(userId, kingdomInfo.Name, true);
            _sigilController2.gameObject.SetActive(true);
            _sigilController2.SetupSigilOwner(userId, kingdomInfo.Name, true);
            _playerLabel.text = kingdomInfo.Name;
        }

        if (allianceInfo != null)
        {
            _allianceHolder.SetActive(true);
            _allianceOwnObj.SetActive(allianceInfo.ContainsPlayer());
            _allianceOtherObj.SetActive(!allianceInfo.ContainsPlayer());
            _allianceLabel.text = allianceInfo.Name;
        }
    }

    /// <summary>
    /// Stores the target, the tile and the path, then resets the UI with autoSelect set. UpdateTile
    /// replaces the tile on later refreshes.
    /// </summary>
    public void SetTarget(Tile tile, string CID, TravelPath path)
    {
        _targetPoint = tile.Point;
        _conqTile = tile;
        _travelPath = path;
        ResetUI(true);
        
    }

    /// <summary>
    /// Reached directly from AttackPressed with null, or as the confirm callback of the shield
    /// popup; go is not read. If no able commander is selected or nothing subscribes to OnAttack,
    /// nothing happens and the screen stays open.
    /// </summary>
    private void ContinueWithAttack(GameObject go)
    {
        if (_idleCommanderSelected != null && _idleCommanderSelected.CanAttack && OnAttack != null)
        {
            OnAttack(_targetPoint, _idleCommanderSelected.Id, _travelPath);
            ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Attack_Button", typeof(AudioClip)) as AudioClip);
            // The reset comes after OnAttack so the target point, commander id and path have
            // already been passed on before the selection is cleared.
            ResetUI();
            _worldMapManager.ClearPlannedPath();
            Close();
        }
    }

    /// <summary>
    /// Needs owner data from ShrineCallbacks. It closes this screen first, then centres the map on
    /// the owner's position.
    /// </summary>
    private void ViewPlayer(GameObject go)
    {
        if (_controllerInfo != null)
        {
            Close();
            ClientSingleton.ShowMapPoint(_controllerInfo.Position);
        }
    }

    private void ViewShrines(GameObject go)
    {
        Close();
        GameObject shrineWindow = _stateManager.InstantiateUI("ShrineWindow");
        _stateManager.ShowUI(shrineWindow);
    }

    /// <summary>
    /// Ends the button's pending network activity and makes it clickable again after an attack is
    /// refused.
    /// </summary>
    private void ResetNetworkButton(UINetworkImageButton button)
    {
        button.OnNetworkActivityComplete();
        button.SetState(UINetworkImageButton.State.kNormal);
    }

    /// <summary>
    /// Refreshes through the mediator, then applies checks in order: realm closing soon, then same
    /// alliance but a different kingdom, then active shield. The first refusal shows an alert and
    /// resets all three buttons. With shield time left, the popup receives ContinueWithAttack as
    /// its callback instead of attacking at once.
    /// </summary>
    private void AttackPressed(GameObject go)
    {
        _shrineMediator.ManualRefresh();

        if (_worldMapManager.IsViewingRealmClosingSoon())
        {
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("cannot_attack"), L10NUtils.Localize("popup_cannot_attack_out_text"));
            ResetNetworkButton(_tileAttackButton);
            ResetNetworkButton(_tileAttackButton2);
            ResetNetworkButton(_tileAttackButton3);
        }
        else
        {
            // Blocks attacks on tiles held by another member of the player's alliance; the
            // kingdom-name comparison lets a tile the player holds fall through to the attack
            // path.
            if (SettlementService.HasAlliance() && _controllerInfo != null && _controllerInfo.Alliance == SettlementService.GetOurAllianceId() && _controllerInfo.Name != SettlementService.GetKingdomName())
            {
                Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("cannot_attack"), L10NUtils.Localize("alliances_cant_attack_members"));
                ResetNetworkButton(_tileAttackButton);
                ResetNetworkButton(_tileAttackButton2);
                ResetNetworkButton(_tileAttackButton3);
                return;
            }
            if (SettlementService.GetShieldTimeRemaining() > 0L)
            {
                GameObject shieldAttackPopup = _stateManager.InstantiateUI("ShieldAttackPopup", SettlementService.GetShieldTimeRemaining(), new UIEventListener.VoidDelegate(ContinueWithAttack), false);
                _stateManager.ShowUI(shieldAttackPopup);
            }
            else
            {
                ContinueWithAttack(null);
            }
        }
    }

    /// <summary>
    /// Handler for the bar's selected-commander-change event; it shares all logic with the select
    /// event.
    /// </summary>
    private void SelectedComanderUpdated(CommanderData commanderData)
    {
        CommanderSelected(commanderData);
    }

    /// <summary>
    /// A null commander clears the selection. An able commander becomes the selection and gets a
    /// travel time. An unable one clears the selection and hides the time labels. All three paths
    /// end in RefreshAttackOptions.
    /// </summary>
    private void CommanderSelected(CommanderData commanderData)
    {
        if (commanderData == null)
        {
            _idleCommanderSelected = null;
            RefreshAttackOptions();
            return;
        }

        if (commanderData.CanAttack)
        {
            _idleCommanderSelected = commanderData;
            _attackTravelTimeLabel.gameObject.SetActive(true);
            _attackTravelTimeLabel2.gameObject.SetActive(true);
            _attackTravelTimeLabel3.gameObject.SetActive(true);

            // The travel distance is the number of points in the path, e.g. a 5-point path gives
            // range 5; the tile type is passed with the RESOURCE_TILE building type.
            int range = _travelPath.Points.Count;
            long travelTime = _idleCommanderSelected.TravelTimeMiliseconds(range, BType.RESOURCE_TILE, _conqTile.ConquerableTileData.Type);
            _attackTravelTimeLabel.text = string.Format(L10NUtils.Localize("send_attack_travel_time"), L10NUtils.LocalizeTime(travelTime, false));
            _attackTravelTimeLabel2.text = _attackTravelTimeLabel.text;
            _attackTravelTimeLabel3.text = _attackTravelTimeLabel.text;
        }
        else
        {
            _idleCommanderSelected = null;
            _attackTravelTimeLabel.gameObject.SetActive(false);
            _attackTravelTimeLabel2.gameObject.SetActive(false);
            _attackTravelTimeLabel3.gameObject.SetActive(false);
        }

        RefreshAttackOptions();
    }
   
    /// <summary>
    /// Computes the layout from the tile state and the selection, then sets all attack buttons to
    /// normal only when canAttack holds.
    /// </summary>
    private void RefreshAttackOptions()
    {
        // With a tile present, attackDisabled is exactly the opposite of canAttack unless the
        // tower check cleared canAttack. So the third branch of each chain is reached only when an
        // able commander was refused by that check, e.g. a RealmTower tile whose CanAttackTower
        // returns false.
        bool attackDisabled = _idleCommanderSelected == null || !_idleCommanderSelected.CanAttack;
        bool canAttack = _conqTile != null && _idleCommanderSelected != null && _idleCommanderSelected.CanAttack;
        bool sapperDisabled = false;
        bool towerClick = false;
        // In tower mode a RealmTower tile can be attacked only when the tower click allows it. A
        // refusal there shows the tower warning state.
        if (_towerMode && _conqTile != null && _conqTile.ConquerableTileData.Type == ConquerableType.RealmTower)
        {
            towerClick = true;
            sapperDisabled = _worldMapManager.GetTowerClick().CanAttackTower();
            canAttack = canAttack && sapperDisabled;
        }
        if (_conqTile != null)
        {
            // OCCUPIEDBYME tiles use the Mine states, UNOCCUPIED tiles the Unoccupied states, and any other
            // state the Occupied ones.
            if (_conqTile.ConquerableTileData.State == ConquerableTileState.OCCUPIEDBYME)
            {
                if (canAttack)
                {
                    SetState(ScreenState.MineSwapButton);
                }
                else if (attackDisabled)
                {
                    SetState(ScreenState.OccupiedButCantAttack);
                }
                else if (towerClick && !sapperDisabled)
                {
                    SetState(ScreenState.CantAttackTower);
                }
                else if (_idleCommanderSelected != null)
                {
                    SetState(ScreenState.MineSwapButton);
                }
                else
                {
                    SetState(ScreenState.Mine);
                }
            }
            else if (_conqTile.ConquerableTileData.State == ConquerableTileState.UNOCCUPIED)
            {
                if (canAttack)
                {
                    SetState(ScreenState.UnoccupiedAttack);
                }
                else if (attackDisabled)
                {
                    SetState(ScreenState.Unoccupied);
                }
                else if (towerClick && !sapperDisabled)
                {
                    SetState(ScreenState.CantAttackTowerUnoccupied);
                }
                else if (_idleCommanderSelected != null)
                {
                    SetState(ScreenState.UnoccupiedAttack);
                }
                else
                {
                    SetState(ScreenState.Unoccupied);
                }
            }
            else
            {
                if (canAttack)
                {
                    SetState(ScreenState.OccupiedAttack);
                }
                else if (attackDisabled)
                {
                    SetState(ScreenState.OccupiedButCantAttack);
                }
                else if (towerClick && !sapperDisabled)
                {
                    SetState(ScreenState.CantAttackTower);
                }
                else if (_idleCommanderSelected != null)
                {
                    SetState(ScreenState.OccupiedAttack);
                }
                else
                {
                    SetState(ScreenState.Occupied);
                }
            }
        }
        _tileAttackButton.SetState(canAttack ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);
        _tileAttackButton2.SetState(canAttack ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);
        _tileAttackButton3.SetState(canAttack ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);
    }

    /// <summary>
    /// Called with fresh tile data on each refresh; the tile is stored even before the mediator
    /// exists, but nothing else is updated until InitUIFromCache has created it. commanderFill is
    /// not read.
    /// </summary>
    public void UpdateTile(Tile details, float commanderFill)
    {
        _conqTile = details;
        if (_mediator == null)
        {
           return;
        }
        _controllerInfo = null;
        ShrineTileDescriptor shrineBuild = details.ConquerableTileData.GetConquerableTileDescriptor<ShrineTileDescriptor>();
        // The title key uses the shrine type's numeric value; only the first buff returned for the
        // descriptor's buff id is shown.
        _title.text = L10NUtils.Localize("shrine_title_" + (int)shrineBuild.Type);
        List<BuffInfo> buffs = _shrineMediator.GetBuffs(shrineBuild.BuffId);
        string text = string.Empty;
        if (buffs.Count > 0)
        {
           ShrineAttackScreen.SetBuffText(buffs[0], ref text);
        }

        _effectLabel.text = text;

        // Owner, sigils and alliance fields are filled only when ShrineCallbacks is invoked.
        _shrineMediator.RequestShrineData(details, ShrineCallbacks);

        // The commander view is shown only for tiles that are not unoccupied; the third argument
        // is true for the player's own tile.
        if (_conqTile.ConquerableTileData.State != ConquerableTileState.UNOCCUPIED)
        {
            _commanderView.gameObject.SetActive(true);
            if (_conqTile.ConquerableTileData.State == ConquerableTileState.OCCUPIEDBYME)
            {
                _commanderView.SetCommanderDataLite(_conqTile.ConquerableTileData.CommanderId, shrineBuild.CommanderLevel, true);
                // _firstSelectedCommanderId is -1 only right after ResetUI, so auto-selection
                // happens once per reset and later ticks leave the player's choice alone. On an
                // OCCUPIEDBYME tile the tile's own commander id is selected. Otherwise 0 marks that the
                // choice has been made.
                if (_firstSelectedCommanderId == -1)
                {
                    _commandersRow.SelectCommander(_conqTile.ConquerableTileData.CommanderId, true);
                    _firstSelectedCommanderId = _conqTile.ConquerableTileData.CommanderId;
                }
                
                // Occupied is applied first so the occupied layout's sub-objects are reset;
                // RefreshAttackOptions below then chooses the final state.
                SetState(ScreenState.Occupied);
            }
            else
            {
                _commanderView.SetCommanderDataLite(_conqTile.ConquerableTileData.CommanderId, shrineBuild.CommanderLevel, false);
                if (_firstSelectedCommanderId == -1)
                {
                    _commandersRow.SelectValidAttackCommander();
                    _firstSelectedCommanderId = 0;
                }

                SetState(ScreenState.Occupied);
            }
        }
        else
        {
            _controllerInfo = null;
            if (_firstSelectedCommanderId == -1)
            {
                _commandersRow.SelectValidAttackCommander();
                _firstSelectedCommanderId = 0;
            }
            
            _commanderView.gameObject.SetActive(false);
        }

        RefreshAttackOptions();
    }

    /// <summary>
    /// args must be, in order: WorldMapManager, Tile, string, TravelPath, bool. Fewer items or
    /// other types throw on indexing or casting.
    /// </summary>
    public void InitUIFromCache(params object[] args)
    {
        _worldMapManager = (WorldMapManager)args[0];
        SetTarget((Tile)args[1], (string)args[2], (TravelPath)args[3]);
        _towerMode = (bool)args[4];

        // The mediator is created only while _mediator is null, with an update interval of 1.
        if (_mediator == null)
        {
            _mediator = new ShrineAttackScreenMediator(this);
            _shrineMediator = (ShrineAttackScreenMediator)_mediator;
            UpdateInterval = 1f;
        }
        // The atlas is loaded here on every init and cleared again in ReturnUIToCache.
        _commanderView.HudCommandersAtlas = ClientSingleton.Instance.TextureManager.LoadOrGetAtlas("ngui_atlases/commander_hud_atlas");
    }

    /// <summary>
    /// Returns the screen to a blank state: re-arms auto-selection, re-subscribes to the commander
    /// bar, disables the buttons, hides owner data, and lays out shrine or tower extras. It ends in
    /// ScreenState.None. autoSelect is not read.
    /// </summary>
    private void ResetUI(bool autoSelect = false)
    {
        _firstSelectedCommanderId = -1;
        if (_commandersRow != null)
        {
            // The false flag is used here, and CleanUp makes the same calls with true.
            _commandersRow.SuscribeCommanderSelect(CommanderSelected, false);
            _commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, false);
        }
        _tileAttackButton.OnNetworkActivityComplete();
        _tileAttackButton.SetState(UINetworkImageButton.State.kDisabled);
        _tileAttackButton2.OnNetworkActivityComplete();
        _tileAttackButton2.SetState(UINetworkImageButton.State.kDisabled);
        _tileAttackButton3.OnNetworkActivityComplete();
        _tileAttackButton3.SetState(UINetworkImageButton.State.kDisabled);
        _commanderView.gameObject.SetActive(false);

        RefreshAttackOptions();

        _idleCommanderSelected = null;

        _sigilController.gameObject.SetActive(false);
        _sigilController2.gameObject.SetActive(false);
        _allianceHolder.SetActive(false);
        _playerLabel.text = string.Empty;

        // For example, with sizes (400, 600) the background is 600 high in tower mode and 400
        // otherwise.
        _backgroundImage.height = _towerMode ? (int)_backgroundSizes.y : (int)_backgroundSizes.x;
        _shrineExtra.SetActive(!_towerMode);
        _towerExtra.SetActive(_towerMode);

        // Tower mode needs _conqTile and _worldMapManager set. The main tower sprite shows for a
        // RealmTower tile and the gate-house sprite for any other type.
        if (_towerMode)
        {
            _mainTowerSprite.enabled = _conqTile.ConquerableTileData.Type == ConquerableType.RealmTower;
            _gateHouseSprite.enabled = !(_conqTile.ConquerableTileData.Type == ConquerableType.RealmTower);

            // The gate house is rotated by the tile's position in the tower click's tile list:
            // index 0 gives 0 degrees, 1 gives -90, 2 gives 90, and any other index, including -1
            // when the tile is absent, gives 180.
            int index = _worldMapManager.GetTowerClick().Tiles.IndexOf(_conqTile);
            float ang = 0;
            if (index == 0)
            {
                ang = 0;
            }
            else if (index == 1)
            {
                ang = -90;
            }
            else if (index == 2)
            {
                ang = 90;
            }
            else
            {
                ang = 180;
            }

            _gateHouseSprite.transform.localRotation = Quaternion.AngleAxis(ang, Vector3.forward);
        }

        SetState(ScreenState.None);
    }

    /// <summary>
    /// Resets, then plays the show tween forward with the caller's callback rebound as the tween's
    /// completion delegate. CreateDelegate throws if the callback's method doesn't fit
    /// TweenGroup.AllTweensCompleted. Last, it triggers a screen-change event on the commander bar.
    /// </summary>
    public void ShowUI(OnAnimationCompleted callback)
    {
        ResetUI();
        _showHideTween.onFinished = Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method) as TweenGroup.AllTweensCompleted;
        _showHideTween.Play(true);

        _commandersRow.TriggerDummyScreenChangeEvent();
    }

    /// <summary>
    /// Releases the map's zoom lock and plays the same tween backward, calling back when it
    /// finishes.
    /// </summary>
    public void HideUI(OnAnimationCompleted callback)
    {
        MapTouchCapture.LockZoomToCentre = false;
        _showHideTween.onFinished = Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method) as TweenGroup.AllTweensCompleted;
        _showHideTween.Play(false);
    }

    /// <summary>
    /// Cleanup runs before the base destroy.
    /// </summary>
    protected override void OnDestroy()
    {
        CleanUp();
        base.OnDestroy();
    }

    /// <summary>
    /// Shared by destruction and return to the cache. It calls the commander bar subscriptions with
    /// true, clears the bar's selection and removes the mediator.
    /// </summary>
    private void CleanUp()
    {
        if (_commandersRow != null)
        {
            _commandersRow.SuscribeCommanderSelect(CommanderSelected, true);
            _commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, true);
            _commandersRow.ClearSelectedCommander();
        }
        RemoveMediator();
    }

    public void ReturnUIToCache()
    {
        CleanUp();
        _commanderView.HudCommandersAtlas = null;
    }

    /// <summary>
    /// Signature of OnAttack: the target point, the chosen commander's id and the travel path.
    /// </summary>
    public delegate void AttackTile(MapPoint point, int withCommanderId, TravelPath tp);

    public delegate void RecallCommander(int commanderId);

    /// <summary>
    /// Each value names one layout applied by SetState; None hides all four holders.
    /// </summary>
    private enum ScreenState
    {
        None,
        Unoccupied,
        UnoccupiedOutOfRange,
        UnoccupiedAttack,
        Occupied,
        OccupiedButCantAttack,
        OccupiedAttack,
        Mine,
        MineSwapButton,
        CantAttackTower,
        CantAttackTowerUnoccupied
    }

    public AttackTile OnAttack;

    public RecallCommander OnRecall;

    /// <summary>
    /// Starts as None, the enum's first value, so a first SetState(None) is skipped by the equality
    /// check.
    /// </summary>
    private ScreenState State;

    private ShrineAttackScreenMediator _shrineMediator;

    /// <summary>
    /// Static, so one table is shared by every instance of the screen.
    /// </summary>
    private static Dictionary<ShrineTypes, string> _shrineSpriteHeld;
}
