/*
 * Builds and drives one commander card: a portrait cut from a shared atlas, a tinted background,
 * and a DigitWidgetContainer column of child widgets. Init creates the child widgets from prefabs,
 * gives them to the column and records five visibility lists over the same objects.
 * SetCommanderData then fills those widgets from a CommanderData and chooses a list and tint by
 * the state set through SetVisualsState. Layout and material refreshes are not done at once; flags
 * set along the way are consumed in LateUpdate. SetAtlasRefs and Init must both have run before
 * SetCommanderData. Clicks go back to the owner through the three CommanderActionDelegate fields,
 * or open a popup, the army screen or crafting.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Resources = Belvevik.Kotr.Model.Resources;

/// <summary>
/// Implements IDigitScrollWidget through SetData, UpdateData, Index and GameObject at the end of
/// the class, all of which route into the same refresh path.
/// </summary>
public class CommanderVisuals : MonoBehaviour, IDigitScrollWidget {
    /// <summary>
    /// Each callback receives _commanderData.Id of the card that was clicked.
    /// </summary>
    public delegate void CommanderActionDelegate(int commanderId);

    /// <summary>
    /// CVS_UNSET is the starting value. SetVisualsState acts only on a change, so the first switch
    /// to CVS_ROSTER or CVS_PICKED always runs its case.
    /// </summary>
    public enum CommanderVisualsState {
        CVS_UNSET,
        CVS_ROSTER,
        CVS_PICKED,
    };
    enum CommanderVisualsRosterState {
        CVRS_MANAGE,
        CVRS_ENLIST,
        CVRS_LOCKED,
        CVRS_LOCKED_EXPANDED,
    };

    [SerializeField] private UIPanel _ourPanel;
    /// <summary>
    /// Column that stacks the widgets built in Init; the visibility lists below turn its entries on
    /// and off.
    /// </summary>
    [SerializeField] private DigitWidgetContainer _reverseOverlayColumn;
    [SerializeField] private UITexture _commanderImage;
    [SerializeField] private UISprite _lootChestImage;
    [SerializeField] private UISprite _glowSprite;
    [SerializeField] private GameObject _lootChestGroup;
    [SerializeField] private UILabel _commanderName;
    [SerializeField] private UIEventListener _infoListener;
    [SerializeField] private UIEventListener _pictureListener;
    [SerializeField] private UISprite _backgroundImage;
    [SerializeField] private GameObject _textBackgroundHolder;
    [SerializeField] private GameObject _radialTopShadowHolder;
    [SerializeField] private UIPanel _bgPanel;

    /// <summary>
    /// SetCommanderData assigns one of these to the portrait: _lockedShader for locked commanders,
    /// _normalShader otherwise.
    /// </summary>
    [SerializeField] private Shader _normalShader;
    [SerializeField] private Shader _lockedShader;

    public CommanderActionDelegate EnlistDelegate;
    public CommanderActionDelegate AddDelegate;
    public CommanderActionDelegate RemoveDelegate;

    /// <summary>
    /// Last data given to SetCommanderData. The click handlers read its Id, and SetVisualsState
    /// reads it to choose between the healing and normal lists.
    /// </summary>
    CommanderData _commanderData;

    CommanderInfo _commanderInfo;
    ArmyPoints _armyPoints;
    HealingCommanderBar _healCommanderBar;
    CommanderKillStreakWidget _commanderKillStreakWidget;
    CommanderStatsWidget _commanderStats;
    RosterManagementWidget _managementWidget;
    BuyCommanderWidget _buyCommanderWidget;
    IUIStateManager _stateManager;
    GameObject _assignCommanderItemsButton;

    LockedCrossCommanderWidget _lockedCrossCommanderWidget;

    /// <summary>
    /// Stays -1 until the owner assigns Index.
    /// </summary>
    int _index = -1;

    /// <summary>
    /// When true, the next LateUpdate that finds an atlas clears _lastShader and runs FixImage
    /// once. It starts true so that the first such frame refreshes the portrait.
    /// NotifyNetworkActivityComplete sets it again after an enlist.
    /// </summary>
    bool _refreshMaterial = true;

    /// <summary>
    /// Set by HandleEnlistClick and consumed by NotifyNetworkActivityComplete.
    /// </summary>
    bool _refreshOnNetwork;

    /// <summary>
    /// Collects layout requests so that LateUpdate calls ForceReposition at most once per frame,
    /// however many data or state changes came first.
    /// </summary>
    private bool _repositionColumnNow;

    CommanderVisualsState _state = CommanderVisualsState.CVS_UNSET;

    /// <summary>
    /// Shader name recorded at the last RefreshImage; FixImage compares the current shader against
    /// it.
    /// </summary>
    string _lastShader;
    UIAtlas _commanderAtlas;

    /// <summary>
    /// Payload that SetData and UpdateData cast their argument to.
    /// </summary>
    public class CommanderVisualsData {
        public CommanderData CommanderData;
        public int NumFreeSlots;
        public Resources CurrentResources;
    }

    /// <summary>
    /// Must run before SetCommanderData, which reads _commanderAtlas without a null check. The loot
    /// atlas is applied only when both it and the chest sprite are present.
    /// </summary>
    public void SetAtlasRefs(UIAtlas commanderAtlas, UIAtlas lootAtlas) {
        _commanderAtlas = commanderAtlas;

        if(lootAtlas != null && _lootChestImage != null)
            _lootChestImage.atlas = lootAtlas;
    }

    /// <summary>
    /// Turning enabled off and on again puts the texture widget through disable and enable, so it
    /// is redrawn with its current shader and material. Recording the shader name afterwards lets
    /// FixImage skip later calls until the shader changes.
    /// </summary>
    public void RefreshImage() {
        _commanderImage.enabled = false;
        _commanderImage.enabled = true;
        _lastShader = _commanderImage.shader.name;
    }

    /// <summary>
    /// Refreshes only when an atlas is set and the shader name differs from the one last recorded,
    /// for example after SetCommanderData swaps _normalShader for _lockedShader.
    /// </summary>
    private void FixImage() {
        if(_commanderAtlas != null && _lastShader != _commanderImage.shader.name)
            RefreshImage();
    }

    /// <summary>
    /// Visibility lists built in Init. Each one names the same 15 column entries in the same order.
    /// Each entry carries a bool, which is true for the entries that view needs. SetWidgetsActive
    /// applies one whole list to the column.
    /// </summary>
    List<DigitWidgetContainer.GameObjectBoolCombo> _rosterLockedPlatform;
    List<DigitWidgetContainer.GameObjectBoolCombo> _rosterViewNormalManageRoster;
    List<DigitWidgetContainer.GameObjectBoolCombo> _rosterViewHealingManageRoster;
    List<DigitWidgetContainer.GameObjectBoolCombo> _rosterViewNormalEnlist;
    List<DigitWidgetContainer.GameObjectBoolCombo> _pickedViewNormal;

    /// <summary>
    /// Fills the card from commanderData, which must be non-null. The atlas and every child widget
    /// are used without null checks, so SetAtlasRefs and Init must come first. In CVS_ROSTER it
    /// chooses a list, tints the card by Commander.State, fills the management, buy or locked
    /// widgets and returns early. In any other state, CVS_UNSET included, it takes the picked
    /// styling at the end.
    /// </summary>
    public void SetCommanderData(CommanderData commanderData, int numFreeSlots, Resources currentResources) {
        if(_commanderAtlas == null)
            _refreshMaterial = _refreshMaterial && (_commanderAtlas == null);

        // Lots of stuff to set up, slightly different in various scenarios

        _commanderData = commanderData;

        // In the roster view a locked commander with the CROSS platform gets the enlist list,
        // which shows the buy widget. Other locked commanders get the locked-platform list.
        // Unlocked commanders get the healing or the normal manage list, according to
        // Commander.IsHealing.
        if (_state == CommanderVisualsState.CVS_ROSTER) {
            if (commanderData.IsLocked) {
                _commanderKillStreakWidget.ShowDetailed(false);
                if (commanderData.Spec.AvailablePlatform == CommanderSpec.Platform.CROSS)
                    _reverseOverlayColumn.SetWidgetsActive(_rosterViewNormalEnlist, true);
                else
                    _reverseOverlayColumn.SetWidgetsActive(_rosterLockedPlatform, true);
            } else {
                _commanderKillStreakWidget.ShowDetailed(false);
                if (_commanderData != null && _commanderData.Commander != null && _commanderData.Commander.IsHealing)
                    _reverseOverlayColumn.SetWidgetsActive(_rosterViewHealingManageRoster, true);
                else
                    _reverseOverlayColumn.SetWidgetsActive(_rosterViewNormalManageRoster, true);
            }
        }

        _commanderInfo.SetCommanderData(commanderData);
        _healCommanderBar.SetData(commanderData);

        // The portrait borrows the atlas's main texture and its _AlphaTex, then cuts out one bust
        // through uvRect below.
        _commanderImage.shader = commanderData.IsLocked ? _lockedShader : _normalShader;
        _commanderImage.mainTexture = _commanderAtlas.spriteMaterial.mainTexture;
        _commanderImage.material.SetTexture("_AlphaTex", _commanderAtlas.spriteMaterial.GetTexture("_AlphaTex"));

        // The sprite name is built from the id, e.g. Id 12 gives commander_bust_12. If the atlas
        // has no such sprite, uvRect, width and height keep their previous values.
        string spritename = "commander_bust_" + commanderData.Id;
        
        UIAtlas.Sprite sprite = _commanderAtlas.GetSprite(spritename);

        if (sprite != null) {
            _commanderImage.uvRect = sprite.outer;
            // Treats sprite.outer as normalised coordinates and scales by the atlas texture size,
            // rounding up. An outer width of 0.2 on a 1024 pixel texture gives ceil(204.8) = 205.
            _commanderImage.width = Mathf.CeilToInt(sprite.outer.width * _commanderAtlas.texture.width);
            _commanderImage.height = Mathf.CeilToInt(sprite.outer.height * _commanderAtlas.texture.height);
        }

        // Runs after the shader assignment above, so a switch between locked and normal shaders is
        // redrawn right away instead of waiting for LateUpdate.
        FixImage();

        _commanderKillStreakWidget.SetAll(commanderData.KillStreak, commanderData.KillStreakNextBuffCount, commanderData.KillStreakTitleIndex,
            commanderData.CurrentKillStreakBuff, false);
        // The name comes from the localisation key commander_name_CMD_ followed by the id.
        _commanderName.text = L10NUtils.Localize("commander_name_CMD_" + commanderData.Id);
        _commanderStats.SetAll(commanderData.Spec.TroopAttackBonuses);

        _commanderInfo.SetCommanderData(commanderData);

        if (_state == CommanderVisualsState.CVS_ROSTER) {
            _managementWidget.SetCommanderData(commanderData, numFreeSlots);
            // A defending commander shows the loot chest instead of the portrait. The chest group
            // is active, and _commanderImage is hidden, exactly when Commander exists and its
            // State is DEFENDING.
            _lootChestGroup.SetActive(
                commanderData.Commander != null
                && commanderData.Commander.State == CommanderState.DEFENDING);
            // The sprite number is LootTier minus one, padded to two digits, so tier 3 gives
            // loot_crate_large_02. A tier of 0 or less leaves the current sprite in place.
            if(commanderData.Commander != null 
                && commanderData.Commander.State == CommanderState.DEFENDING)
                if(_lootChestImage != null && commanderData.LootTier > 0)
                    _lootChestImage.ChangeSprite(string.Format("loot_crate_large_{0:D2}", commanderData.LootTier - 1));
            _commanderImage.gameObject.SetActive(
                commanderData.Commander == null 
                || commanderData.Commander != null 
                    && commanderData.Commander.State != CommanderState.DEFENDING);
            // Roster tint starts at the default blue (41, 162, 216) with no gradient. DEFENDING
            // turns it green, and any other state with IsInjured turns it red.
            _backgroundImage.useGradientColors = false;
            Color c = new Color32(41, 162, 216, 255);
            if (commanderData.Commander != null) {
                switch (commanderData.Commander.State) {
                    case CommanderState.DEFENDING:
                        c = Utilities.KOTR_Green_Color;
                        break;
                }
                if (commanderData.Commander.State != CommanderState.DEFENDING
                    && commanderData.Commander.IsInjured)
                    c = Utilities.KOTR_Red_Color;
            }
            _backgroundImage.color = c;
            // The background and its top shadow appear only for rostered or injured commanders, so
            // an unrostered, healthy commander shows no tint.
            _backgroundImage.enabled = commanderData.IsRostered
                || (commanderData.Commander != null && commanderData.Commander.IsInjured);

            _radialTopShadowHolder.SetActive(_backgroundImage.enabled);

            _textBackgroundHolder.SetActive(true);
            // The text background sits at the origin in the roster view and 100 units lower in the
            // other branch.
            _textBackgroundHolder.transform.localPosition = new Vector3(0, 0, 0);
            
            // Used points fall back to 0 when CommanderStats is null, and the maximum comes from
            // Level.ArmyPoints. Unrostered commanders get APS_INACTIVE.
            _armyPoints.SetData(commanderData.IsRostered ? ArmyPoints.ArmyPointsState.APS_NORMAL : ArmyPoints.ArmyPointsState.APS_INACTIVE,
                commanderData.CommanderStats != null ? commanderData.CommanderStats.ArmyPointsUsed : 0, commanderData.Level.ArmyPoints, 0);

            // These two checks mirror the list chosen at the top. Locked CROSS commanders pass
            // their cost and current resources to the buy widget. Other locked commanders pass
            // their AvailablePlatform to the locked-cross widget.
            if (commanderData.IsLocked && commanderData.Spec.AvailablePlatform == CommanderSpec.Platform.CROSS) {
                _buyCommanderWidget.SetData(commanderData.Spec.Cost, currentResources);
            }

            if (commanderData.IsLocked && commanderData.Spec.AvailablePlatform != CommanderSpec.Platform.CROSS) {
                _lockedCrossCommanderWidget.SetData(commanderData.Spec.AvailablePlatform);
            }
            // The roster path ends here, so it sets the reposition flag itself, because the
            // assignment at the end of the method is skipped.
            _repositionColumnNow = true;
            return;
        }
        else {
            // Non-roster tint follows Commander.State: HOLDING green, ATTACKING red, GATHERING the
            // alliance colour, RETURNING white, TRAVELLING blue, and anything else the default
            // blue. Injury overrides the tint to red unless the state is DEFENDING.
            _backgroundImage.useGradientColors = true;
            
            Color c = new Color32(41, 162, 216, 255);
            if (commanderData.Commander != null) {
                switch (commanderData.Commander.State) {
                    case CommanderState.HOLDING:
                        c = Utilities.KOTR_Green_Color;
                        break;
                    case CommanderState.ATTACKING:
                        c = Utilities.KOTR_Red_Color;
                        break;
                    case CommanderState.GATHERING:
                        c = Utilities.KOTR_Alliance_Own_Color;
                        break;
                    case CommanderState.RETURNING:
                        c = Color.white;
                        break;
                    case CommanderState.TRAVELLING:
                        c = Utilities.KOTR_Blue_Color;
                        break;
                }
                if (commanderData.Commander.State != CommanderState.DEFENDING 
                    && commanderData.Commander.IsInjured)
                    c = Utilities.KOTR_Red_Color;
            }
            _backgroundImage.color = c;
            _backgroundImage.useGradientColors = true;

            _commanderKillStreakWidget.ShowDetailed(true);

            _reverseOverlayColumn.SetWidgetsActive(_pickedViewNormal, false);

            _textBackgroundHolder.SetActive(true);
            _textBackgroundHolder.transform.localPosition = new Vector3(0, -100, 0);
        }

        _repositionColumnNow = true;
    }

    /// <summary>
    /// Gives outside code direct access to the portrait and stats objects.
    /// </summary>
    public GameObject GetCommanderImageObject() {
        return _commanderImage.gameObject;
    }
    public GameObject GetCommanderStatsObject() {
        return _commanderStats.gameObject;
    }

    /// <summary>
    /// Opens a CommanderInfoPopup as an animated popup through the state manager and passes the
    /// current _commanderData to it. _stateManager is assigned in Init, so this needs Init first.
    /// </summary>
    private void OnInfoClick(GameObject go) {
        ControllerData controllerData = new ControllerData();
        controllerData.TypeOfUI = UITypes.POPUP;
        controllerData.Animated = true;
        GameObject commanderPopup = _stateManager.InstantiateUI("PopupWindow", controllerData, "CommanderInfoPopup", _commanderData);
        _stateManager.ShowUI(commanderPopup);
    }

    /// <summary>
    /// A non-null parentPanel makes the card's panel, the background panel and the panels on the
    /// buy and locked-cross widgets clip against it. Null turns cascading off on all four. Both
    /// paths use the two widgets created in Init.
    /// </summary>
    public void SetParentPanel(UIPanel parentPanel) {
        // If clippanel given, clip everything
        // If null, remove all constraints

        if (parentPanel == null) {
            _ourPanel.cascadeClipping = false;
            _bgPanel.cascadeClipping = false;

            // Turning _ourPanel off and on again makes it pick up the cleared clipping; _bgPanel
            // and the two widget panels are only reset, not toggled.
            _ourPanel.enabled = false;
            _ourPanel.enabled = true;

            _buyCommanderWidget.GetComponent<UIPanel>().cascadeClipping = false;
            _lockedCrossCommanderWidget.GetComponent<UIPanel>().cascadeClipping = false;
        }
        else {
            _ourPanel.cascadeClipping = true;
            _ourPanel.parentClippingPanel = parentPanel;

            _bgPanel.cascadeClipping = true;
            _bgPanel.parentClippingPanel = parentPanel;

            _buyCommanderWidget.GetComponent<UIPanel>().cascadeClipping = true;
            _buyCommanderWidget.GetComponent<UIPanel>().parentClippingPanel = parentPanel;

            _lockedCrossCommanderWidget.GetComponent<UIPanel>().cascadeClipping = true;
            _lockedCrossCommanderWidget.GetComponent<UIPanel>().parentClippingPanel = parentPanel;
        }
    }

    /// <summary>
    /// Deferred work runs here, after the frame's updates. As a result, several SetCommanderData or
    /// SetVisualsState calls in one frame cost a single material check and a single reposition.
    /// </summary>
    void LateUpdate() {
        if (_refreshMaterial && _commanderAtlas != null) {
            _refreshMaterial = false;
            // Clearing _lastShader makes FixImage refresh even when the shader name has not
            // changed.
            _lastShader = null;
            FixImage();
        }

        if (_repositionColumnNow) {
            _reverseOverlayColumn.ForceReposition(true);
            _repositionColumnNow = false;
        }
    }

    /// <summary>
    /// Does nothing unless the state changes. Entering CVS_PICKED calls Init itself, shows the
    /// detailed kill streak, applies the picked list and moves the column to (0, -430, -3).
    /// Entering CVS_ROSTER does not call Init, so Init must already have run. It then chooses the
    /// healing or normal manage list from the current data, which may still be null and then yields
    /// the normal list.
    /// </summary>
    public void SetVisualsState(CommanderVisualsState newState) {
        if (_state != newState) {
            _state = newState;
            switch (_state) {
                case CommanderVisualsState.CVS_PICKED:
                    Init();
                    _commanderKillStreakWidget.ShowDetailed(true);

                    _reverseOverlayColumn.SetWidgetsActive(_pickedViewNormal, true);

                    // Move it up a bit
                    _reverseOverlayColumn.gameObject.transform.localPosition = new Vector3(0, -430, -3);

                    break;
                case CommanderVisualsState.CVS_ROSTER:
                    _commanderKillStreakWidget.ShowDetailed(false);

                    if (_commanderData != null && _commanderData.Commander != null && _commanderData.Commander.IsHealing)
                        _reverseOverlayColumn.SetWidgetsActive(_rosterViewHealingManageRoster, true);
                     else
                        _reverseOverlayColumn.SetWidgetsActive(_rosterViewNormalManageRoster, true);

                    break;
            }

            _repositionColumnNow = true;
        }
    }

    /// <summary>
    /// Only enlist sets _refreshOnNetwork, so the portrait material is refreshed once the owner
    /// reports that network activity is done. With no delegate attached the click does nothing.
    /// </summary>
    private void HandleEnlistClick(GameObject go) {
        if (EnlistDelegate != null) {
            _refreshOnNetwork = true;
            EnlistDelegate.Invoke(_commanderData.Id);
        }
    }

    /// <summary>
    /// Add and remove forward the id without any bookkeeping; with no delegate attached they do
    /// nothing.
    /// </summary>
    private void HandleAddClick(GameObject go) {
        if (AddDelegate != null)
            AddDelegate.Invoke(_commanderData.Id);
    }

    private void HandleRemoveClick(GameObject go) {
        if (RemoveDelegate != null)
            RemoveDelegate.Invoke(_commanderData.Id);
    }

    /// <summary>
    /// For a rostered commander whose Commander id is above 0, switches the commanders screen to
    /// ARMY_MANAGEMENT and shows that id. Anything else, null data included, falls back to the info
    /// popup.
    /// </summary>
    private void HandleViewClick(GameObject go) {
        if (_commanderData != null && _commanderData.Commander != null && _commanderData.Commander.Id > 0 && _commanderData.IsRostered) {
            CommanderScreenArgs args = new CommanderScreenArgs {
                commanderIdToShow = _commanderData.Commander.Id,
            };

            CommandersScreenEvent.TriggerSetScreenMode(CommandersScreen.ScreenMode.ARMY_MANAGEMENT, true, args);
        }
        else {
            OnInfoClick(go);
        }
    }

    /// <summary>
    /// Forwards completion to both action widgets. If an enlist was pending, it sets
    /// _refreshMaterial so that the next LateUpdate refreshes the portrait.
    /// </summary>
    public void NotifyNetworkActivityComplete() {
        _managementWidget.NotifyNetworkActivityComplete();
        _buyCommanderWidget.NotifyNetworkActivityComplete();
        if (_refreshOnNetwork) {
            _refreshOnNetwork = false;
            _refreshMaterial = true;
        }
    }

    /// <summary>
    /// Points the picture click at HandleViewClick instead of the info popup and destroys any
    /// UIForwardEvents on the picture. Removing the handler before adding it keeps a single
    /// subscription across repeated calls. Call this after Init, which subscribes OnInfoClick
    /// again.
    /// </summary>
    public void SetBGClickToArmyView() {
        _pictureListener.onClick -= OnInfoClick;
        if (_pictureListener.GetComponent<UIForwardEvents>() != null)
            Destroy(_pictureListener.GetComponent<UIForwardEvents>());
        _pictureListener.onClick -= HandleViewClick;
        _pictureListener.onClick += HandleViewClick;
    }

    /// <summary>
    /// Opens the crafting item inventory and passes the commander id under the key commanderId.
    /// </summary>
    private void OnAssignCommanderItemsClick(GameObject go) {
        Dictionary<string, object> data = new Dictionary<string, object> {
            {"commanderId", _commanderData.Id}
        };

        Crafting.TriggerOpenCraftingScreen(CraftingScene.SceneMode.ItemInventory, data);
    }
    /// <summary>
    /// Appends a padding widget of the given size to widgets and returns it, so that the visibility
    /// lists can refer to it.
    /// </summary>
    private GameObject AddPadding(List<GameObject> widgets, int width, int height) {
        PaddingWidget sepWidget = Utilities.InstantiatePrefab("PaddingWidget").GetComponent<PaddingWidget>();
        sepWidget.PaddingWidthHeight = new Vector2(width, height);
        
        widgets.Add(sepWidget.gameObject);
        return sepWidget.gameObject;

    }

    /// <summary>
    /// Creates every child widget, hands them to the column in the order of widgets, and builds the
    /// five visibility lists from the same objects. The items button uses remove-then-add for its
    /// handler. The listener and delegate hookups further down use plain +=.
    /// </summary>
    public void Init() {
        _stateManager = ClientSingleton.Instance.UIStateManager;

        List<GameObject> widgets = new List<GameObject>();

        _assignCommanderItemsButton = Utilities.InstantiatePrefab("AssignCommanderItemsButton");
        // Removing before adding keeps one OnAssignCommanderItemsClick subscription on the new
        // button.
        _assignCommanderItemsButton.GetComponentInChildren<UIEventListener>().onClick -= OnAssignCommanderItemsClick;
        _assignCommanderItemsButton.GetComponentInChildren<UIEventListener>().onClick += OnAssignCommanderItemsClick;
        widgets.Add(_assignCommanderItemsButton);

        GameObject itemsPadding = AddPadding(widgets, 210, 40);

        Divider div = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
        div.SizePixelSize(210, 1, false, 210, Divider.FivePointPivot.Center);
        widgets.Add(div.gameObject);

        GameObject dividerPadding = AddPadding(widgets, 210, 10);

        // The locked-cross and buy widgets start inactive; the visibility lists switch them on for
        // the views that need them.
        _lockedCrossCommanderWidget = Utilities.InstantiatePrefab("LockedCrossCommanderWidget").GetComponent<LockedCrossCommanderWidget>();
        _lockedCrossCommanderWidget.gameObject.SetActive(false);
        widgets.Add(_lockedCrossCommanderWidget.gameObject);

        _buyCommanderWidget = Utilities.InstantiatePrefab("BuyCommanderWidget").GetComponent<BuyCommanderWidget>();
        _buyCommanderWidget.gameObject.SetActive(false);
        widgets.Add(_buyCommanderWidget.gameObject);


        _managementWidget = Utilities.InstantiatePrefab("RosterManagementWidget").GetComponent<RosterManagementWidget>();
        widgets.Add(_managementWidget.gameObject);

        _armyPoints = Utilities.InstantiatePrefab("ArmyPoints").GetComponent<ArmyPoints>();
        // Clicking the army points widget behaves like the view button: it opens the army screen
        // or the info popup.
        _armyPoints.GetEventListener().onClick += HandleViewClick;
        widgets.Add(_armyPoints.gameObject);

        _healCommanderBar = Utilities.InstantiatePrefab("HealingCommanderBar").GetComponent<HealingCommanderBar>();
        widgets.Add(_healCommanderBar.gameObject);

        _commanderInfo = Utilities.InstantiatePrefab("CommanderInfo").GetComponent<CommanderInfo>();
        widgets.Add(_commanderInfo.gameObject);

        GameObject infoPadding = AddPadding(widgets, 210, 15);

        Divider div2 = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
        div2.SizePixelSize(210, 1, false, 210, Divider.FivePointPivot.Center);
        widgets.Add(div2.gameObject);

        GameObject statsPadding = AddPadding(widgets, 210, 15);

        _commanderStats = Utilities.InstantiatePrefab("CommanderStats").GetComponent<CommanderStatsWidget>();
        _commanderStats.EnableBackground(false);
        widgets.Add(_commanderStats.gameObject);

        _commanderKillStreakWidget = Utilities.InstantiatePrefab("CommanderKillStreakWidget").GetComponent<CommanderKillStreakWidget>();
        widgets.Add(_commanderKillStreakWidget.gameObject);

        // The column receives the widgets in the order they were added above, from the items
        // button first to the kill-streak widget last.
        _reverseOverlayColumn.AddWidgetsInOrder(widgets, true);

        // After the column has taken the stats widget, only its depth changes to -20; x and y stay
        // as the column left them.
        Vector3 temp = _commanderStats.transform.localPosition;
        _commanderStats.transform.localPosition = new Vector3(temp.x, temp.y, -20);

        _infoListener.onClick += OnInfoClick;
        _pictureListener.onClick += OnInfoClick;

        // The child widgets' own click delegates lead back into this card's handlers, which then
        // call the owner's delegates.
        _buyCommanderWidget.EnlistClickDelegate += HandleEnlistClick;
        _managementWidget.AddClickDelegate += HandleAddClick;
        _managementWidget.RemoveClickDelegate += HandleRemoveClick;
        _managementWidget.ViewClickDelegate += HandleViewClick;

        // Generate the reverse column appropriately

        _rosterViewNormalManageRoster = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        // All five lists hold the same 15 entries and differ only in their flags. Normal manage
        // shows army points and the management widget. Healing swaps army points for the heal bar.
        // Enlist shows the buy widget instead of management. Locked-platform shows the
        // locked-cross widget. Picked hides the roster widgets and shows the items button with its
        // padding and divider.
        _rosterViewHealingManageRoster = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        _rosterViewNormalEnlist = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        _pickedViewNormal = new List<DigitWidgetContainer.GameObjectBoolCombo>();
        _rosterLockedPlatform = new List<DigitWidgetContainer.GameObjectBoolCombo>();

        // 0 - manage roster

        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderKillStreakWidget.gameObject, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderStats.gameObject, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(infoPadding, true));

        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(div2.gameObject, true));

        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderInfo.gameObject, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(statsPadding, true));

        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healCommanderBar.gameObject, false));

        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_managementWidget.gameObject, true));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_lockedCrossCommanderWidget.gameObject, false));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buyCommanderWidget.gameObject, false));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_assignCommanderItemsButton, false));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(itemsPadding, false));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(div.gameObject, false));
        _rosterViewNormalManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(dividerPadding, false));
        

        // 0.5
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderKillStreakWidget.gameObject, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderStats.gameObject, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(infoPadding, true));

        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(div2.gameObject, true));

        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderInfo.gameObject, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(statsPadding, true));

        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, false));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healCommanderBar.gameObject, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_managementWidget.gameObject, true));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_lockedCrossCommanderWidget.gameObject, false));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buyCommanderWidget.gameObject, false));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(_assignCommanderItemsButton, false));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(itemsPadding, false));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(div.gameObject, false));
        _rosterViewHealingManageRoster.Add(new DigitWidgetContainer.GameObjectBoolCombo(dividerPadding, false));

        //  1 - enlist

        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderKillStreakWidget.gameObject, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderStats.gameObject, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(infoPadding, true));

        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(div2.gameObject, true));

        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderInfo.gameObject, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(statsPadding, true));

        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healCommanderBar.gameObject, false));

        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_managementWidget.gameObject, false));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_lockedCrossCommanderWidget.gameObject, false));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buyCommanderWidget.gameObject, true));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(_assignCommanderItemsButton, false));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(itemsPadding, false));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(div.gameObject, false));
        _rosterViewNormalEnlist.Add(new DigitWidgetContainer.GameObjectBoolCombo(dividerPadding, false));

        // X - Locked

        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderKillStreakWidget.gameObject, true));
        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderStats.gameObject, true));
        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(infoPadding, true));

        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(div2.gameObject, true));

        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderInfo.gameObject, true));
        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(statsPadding, true));

        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, true));
        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healCommanderBar.gameObject, false));

        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(_managementWidget.gameObject, false));
        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(_lockedCrossCommanderWidget.gameObject, true));
        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buyCommanderWidget.gameObject, false));
        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(_assignCommanderItemsButton, false));
        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(itemsPadding, false));
        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(div.gameObject, false));
        _rosterLockedPlatform.Add(new DigitWidgetContainer.GameObjectBoolCombo(dividerPadding, false));

        // 2 - picked

        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderKillStreakWidget.gameObject, true));
        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderStats.gameObject, true));
        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(infoPadding, true));

        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(div2.gameObject, true));

        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_commanderInfo.gameObject, true));
        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(statsPadding, true));

        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_armyPoints.gameObject, false));
        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_healCommanderBar.gameObject, false));

        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_managementWidget.gameObject, false));
        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_lockedCrossCommanderWidget.gameObject, false));
        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_buyCommanderWidget.gameObject, false));
        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(_assignCommanderItemsButton, true));
        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(itemsPadding, true));
        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(div.gameObject, true));
        _pickedViewNormal.Add(new DigitWidgetContainer.GameObjectBoolCombo(dividerPadding, true));
    }

    /// <summary>
    /// The cast throws InvalidCastException for any other type. SetData and UpdateData both perform
    /// the same full refresh through SetCommanderData.
    /// </summary>
    public void SetData(object data) {
        var typedData = (CommanderVisualsData)data;
        SetCommanderData(typedData.CommanderData, typedData.NumFreeSlots, typedData.CurrentResources);
    }

    public void UpdateData(object data) {
        var typedData = (CommanderVisualsData)data;
        SetCommanderData(typedData.CommanderData, typedData.NumFreeSlots, typedData.CurrentResources);
    }

    /// <summary>
    /// Holds the owner's slot number for this card; the card itself never reads it.
    /// </summary>
    public int Index {
        get { return _index; }
        set { _index = value; }
    }

    /// <summary>
    /// Exposes the component's own GameObject for the interface.
    /// </summary>
    public GameObject GameObject {
        get { return gameObject; }
    }
}
