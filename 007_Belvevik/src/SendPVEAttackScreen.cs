/*
 * Shows and drives a Unity screen for sending a commander against a PVE camp on the world map.
 * InitUIFromCache takes the map manager, target name, Target and TravelPath, creates the mediator
 * and hands the target to SetTarget, which fills the labels and loot-drop groups. Selection events
 * from the HUD commander bar reach CommanderSelected, which records the chosen commander;
 * RefreshAttackOptions then decides whether the attack button is enabled. Update counts down the
 * loot drop and asks the mediator about once a second whether the camp still exists, closing the
 * screen if not. AttackPressed passes the choice to OnAttack and closes; ReturnUIToCache and
 * OnDestroy undo the subscriptions through CleanUp.
 */
using System.Collections;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.WorldMap.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using System.Collections.Generic;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

public class SendPVEAttackScreen : MediatedUi, IUIManaged {
    /// <summary>
    /// Seconds between target-existence checks in Update; InitUIFromCache also uses it as the
    /// mediator UpdateInterval.
    /// </summary>
    private const float TARGET_EXISTS_CHECK_FREQUENCY = 1.0f;
    
    #region Outlet Properties

    [SerializeField]
    private UILabel _errorText;
    [SerializeField]
    private TweenGroup _showHideGroup;

    [SerializeField]
    private GameObject _attackButtonGroup;
    [SerializeField]
    private UINetworkImageButton _pveButton;
    [SerializeField]
    private UIEventListener _attackButton;

    [SerializeField]
    private BaseTutorialStateHandler _tutorialHandler;

    [SerializeField]
    private GameObject _chooseCommanderGroup;

    [SerializeField]
    private UISprite _orcSprite;
    [SerializeField]
    private UISprite _resourceIcon;
    [SerializeField]
    private UISprite _resourceBGIcon;
    [SerializeField]
    private UILabel _resourceLabel;

    [SerializeField]
    private UILabel _pveNameLabel;
    [SerializeField]
    private UILabel _pveLevelLabel;
    [SerializeField]
    private UILabel _attackTravelTimeLabel;
    [SerializeField]
    private UILabel _commanderNameLabel;

    [SerializeField]
    private UILabel _armySizeLabel;
    [SerializeField]
    private UILabel _cantAttackLabel;

    [SerializeField]
    private PrefabInstantiator _strongVsPrefab;

    [SerializeField]
    private GameObject _noLootDropGroup;

    [SerializeField]
    private GameObject _lootDropReadyGroup;
    [SerializeField]
    private UILabel _lootDropLevelLabel;
    [SerializeField]
    private UISprite _lootDropChestSprite;

    [SerializeField]
    private GameObject _lootDropWaitingGroup;
    [SerializeField]
    private UILabel _lootDropTimeUntilLabel;

    [SerializeField]
    private UILabel _armyInfantry;
    [SerializeField]
    private UILabel _armyRanged;
    [SerializeField]
    private UILabel _armyCavalry;

    #endregion

    private WorldMapManager _worldMapManager;
    private HudCommandersBar _commandersRow;
    private CommanderData _idleCommanderSelected;
    private IUIStateManager _stateManager;
    private StrongVsWidget _strongVsWidget;

    private TravelPath _travelPath;
    private MapPoint _targetPoint;
    private string _targetName;
    private Target _target;
    /// <summary>
    /// Records whether the ready state has been shown, so Update switches the waiting group to the
    /// ready group on one frame only instead of every frame.
    /// </summary>
    private bool _lootDropWasReady = false;
    /// <summary>
    /// Realtime of the last existence check. SetTarget resets it, so the first check comes one
    /// interval after the target is set.
    /// </summary>
    private float _targetExistsCheckStartTime = 0.0f;

    public delegate void AttackPVP(MapPoint point, int withCommanderId, TravelPath tp);

    /// <summary>
    /// AttackPressed calls this only when it is non-null; with no subscriber a press only refreshes
    /// the options.
    /// </summary>
    public AttackPVP OnAttack;

    /// <summary>
    /// Looks up the commander bar under the key "MapCommanderBar". If it is missing, _commandersRow
    /// stays null and ResetUI, ShowUI and CleanUp skip their commander-bar steps.
    /// </summary>
    protected override void Awoken() {
        _stateManager = ClientSingleton.Instance.UIStateManager;

        // Register the events to spawned items of the prefab
        _attackButton.onClick += AttackPressed;

        if (_stateManager != null) {
            if (_stateManager.SceneComponents.ContainsKey("MapCommanderBar")) {
                _commandersRow = (HudCommandersBar)_stateManager.SceneComponents["MapCommanderBar"];
            }
            else {
                Logger.LogUi (LogLevel.ERROR, "SendPVEAttackScreen: Awake missing MapCommanderBar");
            }
        }
        else {
            Logger.LogUi (LogLevel.ERROR, "SendPVEAttackScreen: Awake _stateManager null");
        }

        // The widget is created once here and reused; CommanderSelected feeds it each accepted
        // commander.
        _strongVsWidget = _strongVsPrefab.InstantiatePrefab<StrongVsWidget>();

        ResetUI();
    }

    /// <summary>
    /// Runs two independent checks each frame: the loot countdown, and a throttled check that the
    /// target still exists.
    /// </summary>
    void Update() {
        // Check if the loot drop is ready and update the screen if needed
        if (_target != null) {
            if (!_target.LootReady) {
                var timeLeft = _target.MillisecondsToDrop;
                _lootDropTimeUntilLabel.text = L10NUtils.LocalizeTime(timeLeft);
                _lootDropWasReady = _target.LootReady;
            }
            else if (!_lootDropWasReady) {

                // The camp may be gone by the time its loot becomes ready, so existence is
                // confirmed before the ready group is shown.
                if (!((SendPVEAttackScreenMediator) _mediator).DoesTargetStillExist(_target.Id, _target.Position.X, _target.Position.Y)) {
                    Close();
                }
                else {
                    _lootDropWaitingGroup.SetActive(false);
                    _lootDropReadyGroup.SetActive(true);

                    _lootDropWasReady = _target.LootReady;
                }
            }
        }
        // Throttles the existence check. For example, a check at 10.0 s sets the start time to
        // 10.0, so the next one runs on the first frame at or after 11.0 s.
        if (Time.realtimeSinceStartup - _targetExistsCheckStartTime >= TARGET_EXISTS_CHECK_FREQUENCY)
        {
            _targetExistsCheckStartTime = Time.realtimeSinceStartup;
            if (_mediator != null)
            {
                // A null target, which is what Close leaves behind, is also closed here.
                if (_target == null || !((SendPVEAttackScreenMediator)_mediator).DoesTargetStillExist(_target.Id, _target.Position.X, _target.Position.Y))
                {
                    Close();
                    return;
                }
            }
        }
    }

    protected void OnCloseClick(GameObject go) {
        Close();
    }

    /// <summary>
    /// Clearing _target stops both loot branches in Update.
    /// </summary>
    public void Close() {
        // This should be done to prevent memory leaks
        _target = null;
        _stateManager.HideUI(this.gameObject);
    }

    /// <summary>
    /// Stores the target, then resets the UI with auto-select so a commander able to attack gets
    /// picked for this target.
    /// </summary>
    public void SetTarget(string targetName, Target target, TravelPath path) {
        _targetPoint = target.Position;
        _targetName = targetName;
        _travelPath = path;
        _target = target;

        ResetUI(true);

        // Exactly one of the three loot groups ends up visible: none when ChanceLootLevel is 0,
        // ready when loot is ready, or waiting with a countdown.
        if (_target.ChanceLootLevel == 0) {
            _noLootDropGroup.SetActive(true);
            _lootDropReadyGroup.SetActive(false);
            _lootDropWaitingGroup.SetActive(false);
            _lootDropWasReady = true;
        }
        else {
            if (_target.LootReady) {
                _noLootDropGroup.SetActive(false);
                _lootDropReadyGroup.SetActive(true);
                _lootDropWaitingGroup.SetActive(false);
                _lootDropWasReady = true;
            }
            else {
                _noLootDropGroup.SetActive(false);
                _lootDropReadyGroup.SetActive(false);
                _lootDropWaitingGroup.SetActive(true);
                var timeLeft = _target.MillisecondsToDrop;
                _lootDropTimeUntilLabel.text = L10NUtils.LocalizeTime(timeLeft);
                _lootDropWasReady = false;
            }
        }

        if (_target.ChanceLootLevel > 0) {
            _lootDropLevelLabel.text = string.Format(L10NUtils.Localize("loot_drop_level"), L10NUtils.LocalizeNumber(_target.LootTier));

            // Chest sprite names are zero-based and two digits wide; LootTier 3 gives
            // "loot_crate_02".
            Utilities.ChangeSprite(_lootDropChestSprite, string.Format("loot_crate_{0:D2}", _target.LootTier - 1));
        }

        _pveNameLabel.text = _targetName;
        var resName = _target.ResourceType.ToString();
        // The localization key comes from the enum name, so each ResourceType needs a matching
        // "send_attack_{name}_resource" entry. The icon uses the same name lower-cased.
        _resourceLabel.text = string.Format(L10NUtils.Localize("send_attack_resource"), L10NUtils.Localize(string.Format("send_attack_{0}_resource", resName)));
        _resourceLabel.color = Utilities.GetResourceColor(_target.ResourceType);
        _resourceBGIcon.color = _resourceLabel.color;

        Utilities.ChangeSprite(_resourceIcon, "icon_28px_" + resName.ToLower());

        UpdateTargetLevel(_target.Level);

        //Store when we started the timer so we can do our perioidic check to see if target is still valid
        _targetExistsCheckStartTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Fills the level label and the army composition for the given level. The infantry, cavalry
    /// and ranged values are shown as percentages, and the army size is a localized number.
    /// </summary>
    public void UpdateTargetLevel(int targetLevel) {
        _pveLevelLabel.text = targetLevel.ToString();

        _armyInfantry.text = PveService.GetPveCampBreakdown(targetLevel).Infantry + "%";
        _armyCavalry.text = PveService.GetPveCampBreakdown(targetLevel).Cavalry + "%";
        _armyRanged.text = PveService.GetPveCampBreakdown(targetLevel).Ranged + "%";

        _armySizeLabel.text = string.Format(L10NUtils.Localize("battle_report_army_size"), L10NUtils.LocalizeNumber(PveService.GetPveCampBreakdown(targetLevel).ArmySize)).ToUpperDigit();
    }

    private void SelectedComanderUpdated(CommanderData commanderData) {
        CommanderSelected(commanderData);
    }

    /// <summary>
    /// A null commander clears the selection. A commander is accepted only if CanAttack is true and
    /// a travel path exists. Otherwise the label gives a reason: "injured" for an idle or healing
    /// commander that is injured, and "unavailable" for anything else.
    /// </summary>
    void CommanderSelected(CommanderData commanderData) {
        if (commanderData == null) {
            _idleCommanderSelected = null;

            RefreshAttackOptions();

            return;
        }

        if (commanderData.CanAttack && _travelPath != null) {
            _idleCommanderSelected = commanderData;
            _attackTravelTimeLabel.gameObject.SetActive(true);

            // Travel time depends on the number of points in the planned path, with the battle
            // type set to PVE.
            long travelTime = _idleCommanderSelected.TravelTimeMiliseconds(_travelPath.Points.Count, BType.PVE, default(ConquerableType));
            _attackTravelTimeLabel.text = L10NUtils.LocalizeTime(travelTime);
            
            // Set this as the selected commander
            _strongVsWidget.SetCommanderData(commanderData);

            _commanderNameLabel.text = string.Format(L10NUtils.Localize("pve_send_commander"),
                L10NUtils.Localize("commander_name_CMD_" + commanderData.Id),
                "" + commanderData.Level.Id
            ).ToUpperDigit();
        } else {
            _idleCommanderSelected = null;

            _attackTravelTimeLabel.gameObject.SetActive(false);

            if ((commanderData.Commander.State == CommanderState.IDLE || commanderData.Commander.State == CommanderState.HEALING) && commanderData.Commander.IsInjured) {
                _cantAttackLabel.text = L10NUtils.Localize("cannot_attack_injured");
            }
            else {
                _cantAttackLabel.text = L10NUtils.Localize("cannot_attack_unavailable");
            }
        }

        RefreshAttackOptions();
    }

    /// <summary>
    /// The attack group is visible only while the selected commander can attack. If either service
    /// is missing, the method returns after that step and leaves the PVE button state as it was.
    /// </summary>
    void RefreshAttackOptions() {
        bool commanderValid = _idleCommanderSelected != null && _idleCommanderSelected.CanAttack;
        _attackButtonGroup.SetActive(commanderValid);

        bool existingPveAttack = false;

        if (CommanderService == null || PveService == null) {
            return;
        }

        var commanderRoster = CommanderService.GetCommanderRoster();
        // Searches the roster for a commander whose pending PVE battle targets this same map
        // point. Its DefenderUserId is looked up as a PVE target id to find that point.
        foreach (var slot in commanderRoster) {
            if (slot != null && slot.CommanderId > 0) {
                var commander = CommanderService.GetCommander(slot.CommanderId);

                if (commander != null && commander.PendingBattle != null) {
                    if (commander.PendingBattle.BattleType.Equals("PVE")) {
                        var pointAttacked = PveService.GetTargetById(commander.PendingBattle.DefenderUserId).Position;

                        if (pointAttacked == _targetPoint) {
                            existingPveAttack = true;
                            break;
                        }
                    }
                }
            }
        }

        // The button is enabled only when a valid commander is selected and no other commander is
        // already attacking this camp.
        _pveButton.SetState(commanderValid && !existingPveAttack ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);

        _chooseCommanderGroup.SetActive(!commanderValid);
    }

    void AttackPressed(GameObject go) {
        // When the viewed realm is closing soon, an alert is shown and the method returns before
        // sending anything or refreshing.
        if (_worldMapManager.IsViewingRealmClosingSoon()) {
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("cannot_attack"), L10NUtils.Localize("popup_cannot_attack_out_text"));
            return;
        }

        // Order after a successful send: notify OnAttack, play the sound, reset, clear the planned
        // map path, then close. If the checks fail, nothing is sent and only the options refresh.
        if (_idleCommanderSelected != null && _idleCommanderSelected.CanAttack && OnAttack != null) {
            OnAttack(_targetPoint, _idleCommanderSelected.Id, _travelPath);

            ClientSingleton.Instance.AudioManager.PlaySound(ClientSingleton.Instance.AssetBundleManager.LoadAsset("sfx/Attack_Button", typeof(AudioClip)) as AudioClip);

            ResetUI();
            _worldMapManager.ClearPlannedPath();

            Close();
        }

        RefreshAttackOptions();
    }

    #region IUIManaged Implementation
    /// <summary>
    /// Expects args in this order: [0] WorldMapManager, [1] target name, [2] Target, [3]
    /// TravelPath. The atlas is loaded even when fewer args arrive; in that case the method logs
    /// and returns without setting a target.
    /// </summary>
    public void InitUIFromCache(params object[] args) {
        // Initialize the atlas here and not in LoadAssets otherwise we run out of memory when the screen is not opened.
        _orcSprite.atlas = TextureManager.LoadUIAtlas("ngui_atlases/commander_busts_atlas");
        Utilities.ChangeSprite(_orcSprite, "pve_orc_01");

        if (args.Length < 4) {
            Logger.LogUi (LogLevel.INFO, string.Format("InitUIFromCache for SendPVEAttackScreen requires all the args describing the target to open" + args.Length ));
            return;
        }

        // The mediator is created only when none exists; Update's existence checks depend on it.
        if (_mediator == null) {
            _mediator = new SendPVEAttackScreenMediator(this);
            this.UpdateInterval = TARGET_EXISTS_CHECK_FREQUENCY;
        }
        
        _worldMapManager = (WorldMapManager)args[0];

        //Now set the Target specific parts of the UI we opened
        SetTarget((string)args[1],
                  (Target)args[2],
                  (TravelPath)args[3]);
    }

    #region Interaction methods
    /// <summary>
    /// Subscribes to the commander bar's selection events, and CleanUp makes the same calls with
    /// true. RefreshAttackOptions runs while the previous selection is still set, after which the
    /// attack group is hidden and the selection cleared regardless.
    /// </summary>
    private void ResetUI (bool autoSelect = false) {
        if (_commandersRow != null) {
            _commandersRow.SuscribeCommanderSelect(CommanderSelected, false);
            _commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, false);

            if (autoSelect) {
                _commandersRow.SelectValidAttackCommander();
            }
            _cantAttackLabel.text = L10NUtils.Localize("attack_screen_select_commander");
        }

        _pveButton.OnNetworkActivityComplete();
        _pveButton.SetState(UINetworkImageButton.State.kDisabled);

        RefreshAttackOptions();

        _attackButtonGroup.SetActive(false);

        _idleCommanderSelected = null;
    }

    /// <summary>
    /// Wraps the callback as a TweenGroup delegate from its target and method, so the two delegate
    /// types must have compatible signatures. Play(true) runs the show tweens.
    /// </summary>
    public void ShowUI(OnAnimationCompleted callback) {
        ResetUI();

        // Show this ui element
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideGroup.Play (true);

        if (_commandersRow != null) {
            _commandersRow.TriggerDummyScreenChangeEvent();
        }

        //Wait a frame and then try to select the commander (if possible).
        StartCoroutine(AutoSelectCommander());
    }

    /// <summary>
    /// Waits one frame before selecting, as the comment in ShowUI says.
    /// </summary>
    private IEnumerator AutoSelectCommander() {
        yield return null;
        _commandersRow.SelectValidAttackCommander();
    }

    /// <summary>
    /// Releases the zoom lock on the map, then plays the hide tweens and calls the callback when
    /// they finish.
    /// </summary>
    public void HideUI(OnAnimationCompleted callback) {
        MapTouchCapture.LockZoomToCentre = false;
        // Hide this ui element
        _showHideGroup.onFinished = (TweenGroup.AllTweensCompleted)System.Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideGroup.Play (false);
    }

    // If you need to override make sure to call base.OnDestroy()
    protected override void OnDestroy() {
        CleanUp();
        base.OnDestroy();
    }

    /// <summary>
    /// Shared by OnDestroy and ReturnUIToCache. It unsubscribes, clears the bar's selection and
    /// removes the mediator.
    /// </summary>
    private void CleanUp() {
        // Remove events to prevent leaking and ghost popups
        if (_commandersRow != null) {
            _commandersRow.SuscribeCommanderSelect(CommanderSelected, true);
            _commandersRow.SubscribeSelectedCommanderChange(SelectedComanderUpdated, true);
            _commandersRow.ClearSelectedCommander();
        }
        RemoveMediator();
    }

    public void ReturnUIToCache() {
        CleanUp();

        // Unloads the atlas that InitUIFromCache loads each time the screen opens, keeping the two
        // calls paired.
        TextureManager.UnloadUIAtlas (_orcSprite.atlas);
    }
    #endregion
    #endregion
}
