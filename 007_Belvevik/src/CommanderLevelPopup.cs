/*
 * Shows the popup for a commander who has just reached a new level: the rank, the name, the level
 * number, and what this level adds over the previous one. SetData receives the commander in
 * args[1]. It finds the previous level next to the current one in the commander's level list and
 * diffs the two. Army points and slots are shown as differences, and troops that appear only in
 * the current level's restrictions get one generated button each. The battle report atlas is
 * loaded on enable or on demand, shared by every generated troop button, and unloaded on disable
 * after the buttons drop their reference to it.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;
using System.Collections.Generic;
using UnityEngine;

/**************************************************************
 * CommanderLevelPopup
 *************************************************************/
public class CommanderLevelPopup : MonoBehaviour, IPopupWidget
{
    [SerializeField]
    private UILabel _commanderRank;
    [SerializeField]
    private UILabel _commanderName;
    [SerializeField]
    private UILabel _commanderLevel;
    [SerializeField]
    private GameObject _unlockHolder;
    [SerializeField]
    private UILabel _armyPoints;
    [SerializeField]
    private UILabel _slots;
    [SerializeField]
    private UILabel _text;
    [SerializeField]
    private UIEventListener _viewCommanderEL;

    /// <summary>
    /// Full-size commander image path set by SetData and handed to the popup frame through
    /// GetTexturePath.
    /// </summary>
    private string _imagePath;
    private int _commanderId;
    private UIAtlas _battleReportAtlas;
    /// <summary>
    /// Chooses what the view-commander button opens: the commander in army management when true, or
    /// the roster when false.
    /// </summary>
    private bool _isRostered = true;

    private string GetUnitName(int id)
    {
        return L10NUtils.Localize("unit_TRINITY_UNIT_short_"+id);
    }

    private void OnEnable()
    {
        LoadAtlasIfNeeded();
    }

    /// <summary>
    /// Loads the atlas at most once while the field is non-null, so OnEnable and SetData can both
    /// call it without a second load.
    /// </summary>
    private void LoadAtlasIfNeeded()
    {
        if(_battleReportAtlas != null)
            return;
        
        _battleReportAtlas = (ClientSingleton.Instance.AssetBundleManager.LoadAsset("ngui_atlases/battle_report_atlas", typeof(UIAtlas)) as GameObject).GetComponent<UIAtlas>();
    }

    private void OnDisable()
    {

        // Clears each troop button's atlas reference before the atlas is unloaded below, so no
        // generated button keeps pointing at it.
        foreach (Transform child in _unlockHolder.transform)
        {
            if (child != null)
            {
                if (child.GetComponent<CommanderTroopButton>() != null)
                {
                    child.GetComponent<CommanderTroopButton>().TroopAtlas = null;
                }
            }
        }

        Belvevik.Kotr.Services.TextureManager.UnloadUIAtlas(_battleReportAtlas);
    }

    void Start()
    {
        _viewCommanderEL.onClick += (_) =>
        {
            // The popup is hidden through its parent object, which is the popup frame that hosts
            // this widget.
            ClientSingleton.Instance.UIStateManager.HideUI(transform.parent.gameObject);

            // Opens the commanders screen only if it is not already showing, so a second instance
            // is never stacked on top.
            if(!ClientSingleton.Instance.UIStateManager.IsShowing(CommandersScreen.RES_ID))
            {
                var args = new CommanderScreenArgs();

                if(_isRostered)
                {
                    args.commanderIdToShow = _commanderId;
                    args.mode = CommandersScreen.ScreenMode.ARMY_MANAGEMENT;
                }
                else
                {
                    args.mode = CommandersScreen.ScreenMode.ROSTER;
                }

                var screen = ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen", args);
                ClientSingleton.Instance.UIStateManager.ShowUI(screen);
            }
        };

        // The view-commander button is hidden inside the Crafting scene.
        _viewCommanderEL.gameObject.SetActive(!ClientSingleton.Instance.TransitionManager.GetCurrentSceneName().Equals("Crafting"));
    }

    /// <summary>
    /// args[1] must be a CommanderData; args[0] is not read here.
    /// </summary>
    public void SetData(params object[] args)
    {
        var commander = (CommanderData)args[1];
        _isRostered = commander.IsRostered;
        _imagePath = "commanderImages/commander_fullsize_" + commander.Id;
        _commanderId = commander.Id;
        _commanderLevel.text = L10NUtils.LocalizeNumber(commander.Level.Id);
        _commanderRank.text = L10NUtils.Localize("commander_rank_" + commander.Level.Id);
        _commanderName.text = L10NUtils.Localize("commander_name_CMD_"+commander.Id);
        // The level-up text fills two placeholders: the level id and the localized rank name for
        // that level.
        _text.text = string.Format(L10NUtils.Localize("commander_level_up_text"), commander.Level.Id, L10NUtils.Localize("commander_rank_" + commander.Level.Id));

        _armyPoints.text = string.Format(L10NUtils.Localize("commander_level_up_points"), commander.Level.ArmyPoints);
        _slots.text = string.Format(L10NUtils.Localize("commander_level_up_slots"), commander.Level.Slots);

        List<int> unlocks = new List<int>();
        CommanderLevel current = commander.Level;
        // Takes the level just before the current one in the commander's list, so the current
        // level must not be the first entry; for the first entry IndexOf returns 0 and the index
        // becomes -1.
        CommanderLevel prev = commander.GetCommanderLevels()[commander.GetCommanderLevels().IndexOf(commander.Level) - 1];

        // Shows only the gain over the previous level. For example, 30 army points now against 25
        // before displays 5.
        _armyPoints.text = string.Format(L10NUtils.Localize("commander_level_up_points"), current.ArmyPoints - prev.ArmyPoints);
        _slots.text = string.Format(L10NUtils.Localize("commander_level_up_slots"), current.Slots - prev.Slots);
        
        // A troop counts as unlocked when its id is in the current level's restrictions but not in
        // the previous level's.
        foreach (int unit in current.TroopRestrictions)
        {
            if(!prev.TroopRestrictions.Contains(unit))
                unlocks.Add(unit);
        }

        LoadAtlasIfNeeded();

        foreach (int troopId in unlocks)
        {
            var emptyObj = CreateEmptyGameObject(_unlockHolder);
            // Each unlocked troop gets an empty holder under the unlock grid, with a small troop
            // status button inside it.
            StatusButton troopButton = Belvevik.Shared.Utility.Utilities.InstantiatePrefab("SmallTroopStatusButton", emptyObj, true).GetComponent<StatusButton>();            
            CommanderTroopButton troopButtonComp = troopButton.gameObject.GetComponent<CommanderTroopButton>();
            troopButtonComp.TroopAtlas = _battleReportAtlas;
            // The button is reduced to a bare troop icon: no bottom text, overlay, out-of-action
            // sprite or progress.
            troopButtonComp.TroopState = CommanderTroopButton.State.TROOP_BUTTON;
            troopButton.SetBottomText(string.Empty);
            troopButtonComp.SetTroopSprite(troopId, true);
            troopButtonComp.EnableOverlaySprite(false);
            troopButtonComp.EnableOutOfActionSprite(false);
            troopButtonComp.SetProgress(0);
            var label = CreateEmptyGameObject(emptyObj);
            UILabel txt = label.AddComponent<UILabel>();
            // A caption sits under the icon. It is 300 wide when there is a single unlock and 105
            // wide when there are several, and ShrinkContent shrinks text that would overflow.
            txt.transform.localPosition = new Vector3(32.5f, -76, -5f);
            txt.overflowMethod = UILabel.Overflow.ShrinkContent;
            txt.width = unlocks.Count == 1 ? 300 : 105;
            txt.height = 20;
            txt.pivot = UIWidget.Pivot.Top;
            txt.font = _armyPoints.font;
            txt.text = L10NUtils.Localize("unit_TRINITY_UNIT_short_" + troopId).ToUpperDigit();
        }

        UIGrid grid = _unlockHolder.GetComponent<UIGrid>();
        // All unlocks go on one grid row.
        grid.maxPerLine = unlocks.Count;
        grid.repositionNow = true;
        // Centres the row on x = 242.5 by moving it left by half its width. For example, with
        // cellWidth 110 and 3 unlocks: 242.5 - 110*3*0.5 = 77.5.
        _unlockHolder.transform.localPosition = new Vector3(242.5f - grid.cellWidth * grid.maxPerLine * 0.5f, _unlockHolder.transform.localPosition.y, -3f);
    }

    private GameObject CreateEmptyGameObject(GameObject parent)
    {
        // Creates a new object parented to the given one at local origin with unit scale, so
        // children inherit the parent's layout.
        return new GameObject()
        {
            transform =
            {
                parent = parent.transform,
                localPosition = Vector3.zero,
                localScale = Vector3.one
            }
        };
    }

    #region Implementations of IPopupWidget
    public bool IsImageGrayScale()
    {
        return false;
    }

    public bool ShowCloseButton()
    {
        return true;
    }

    public string GetTexturePath()
    {
        return _imagePath;
    }

    public bool ShowImage()
    {
        return true;
    }

    public bool ShowGlow()
    {
        return true;
    }

    public float GetBgHeight()
    {
        return 0f;
    }
    #endregion
}
