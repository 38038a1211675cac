/*
 * Prepares the blackboard's UIScreenArgs, and in one case SceneArgs, for each kind of
 * notification, for graph tasks such as ShowUIActionTask to consume. Each setup method reads the
 * Notification variable, pulls values out of its Attributes and looks up related model data
 * through the game services. It then stores a new args object with a positional Args list and Data
 * from GetPanelDefaultData. Awoken must run first, because it caches the blackboard and state
 * manager that every method uses.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

[RequireComponent(typeof(Blackboard))]
public class ShowNotificationsUtils : MediatedUi
{
    private Blackboard _bb;
    private IUIStateManager _stateManager;

    /// <summary>
    /// Both caches are set only here, so the setup methods rely on Awoken having run.
    /// </summary>
    protected override void Awoken()
    {
        base.Awoken();
        _bb = gameObject.GetComponent<Blackboard>();
        _stateManager = ClientSingleton.Instance.UIStateManager;
    }

    /// <summary>
    /// Wraps one UUID in a one-element list for the list overload.
    /// </summary>
    private ControllerData GetPanelDefaultData(string resourceId, string notificationUID, UITypes type = UITypes.POPUP, SceneAnchor anchor = SceneAnchor.TOP_CENTER)
    {
        List<string> list = new List<string>(1);
        list.Add(notificationUID);
        return GetPanelDefaultData(resourceId, list, type, anchor);
    }

    /// <summary>
    /// Starts from the state manager's default data for resourceId, and applies anchor only when no
    /// default exists. TypeOfUI, Animated and a copy of the list are always set, so later changes
    /// to notificationList do not reach the data.
    /// </summary>
    private ControllerData GetPanelDefaultData(string resourceId, List<string> notificationList, UITypes type = UITypes.POPUP, SceneAnchor anchor = SceneAnchor.TOP_CENTER)
    {
        ControllerData cd = _stateManager.GetDefaultControllerData(resourceId);

        if (cd == null)
        {
            cd = new ControllerData();
            cd.Anchor = anchor;
        }

        cd.TypeOfUI = type;
        cd.NotificationUIDList = new List<string>(notificationList);
        cd.Animated = true;
        return cd;
    }

    public void SetupGameNewsScreenArgs()
    {
        // Args hold only the WELCOME_NEWS view mode and Data stays null, so ShowUIActionTask uses
        // its args-only overload.
        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { ReportsList.ViewMode.WELCOME_NEWS });
        _bb.SetValue("UIScreenArgs", UISA);
    }

    public void SetupLoginReportArgs()
    {
        // Copies the login report currently on the blackboard into the args. A null report becomes
        // a null element.
        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { _bb.GetValue<LoginReportData>("LoginReportData") });
        _bb.SetValue("UIScreenArgs", UISA);
    }

    /// <summary>
    /// The id setups read attributes by indexer and parse with int.Parse, which throws
    /// FormatException on non-numeric text. The level-up setups use TryParse instead.
    /// </summary>
    public void SetupUpgradeCompleteArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        string upgradeId = n.Attributes[Notification.ATT_KEY_UPGRADE_ID];
        string districtId = n.Attributes[Notification.ATT_KEY_DISTRICT_ID];

        // The first Args element names the popup content, while Data is built for the PopupWindow
        // resource. The commander, research, craft-item, commander-level and troop setups follow
        // the same pattern.
        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { "BuildingReadyPopup", upgradeId, districtId });
        UISA.Data = GetPanelDefaultData("PopupWindow", n.Uuid);
        _bb.SetValue("UIScreenArgs", UISA);
    }

    public void SetupGriefShieldArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        string battleId = n.Attributes[Notification.ATT_KEY_BATTLE_ID];

        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { battleId });
        // Here Data targets GriefShieldPopup directly, and Args carry only the battle id.
        UISA.Data = GetPanelDefaultData("GriefShieldPopup", n.Uuid);
        _bb.SetValue("UIScreenArgs", UISA);
    }

    public void SetupScoutSpottedArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        string playerName = n.Attributes[Notification.ATT_KEY_NAME];
        // Coordinates parse as ints, so attributes 12 and -3 give MapPoint(12, -3). This setup
        // uses the PopupWindowSmall variant.
        MapPoint mapPoint = new MapPoint(int.Parse(n.Attributes[Notification.ATT_KEY_X]), int.Parse(n.Attributes[Notification.ATT_KEY_Y]));

        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { "ScoutDetectedPopup", playerName, mapPoint });
        UISA.Data = GetPanelDefaultData("PopupWindowSmall", n.Uuid);
        _bb.SetValue("UIScreenArgs", UISA);
    }

    public void SetupExclusiveCommanderArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        int commanderId = int.Parse(n.Attributes[Notification.ATT_KEY_COMMANDER_ID]);

        // Args pass the commander model object together with the HIRED mode.
        CommanderData commanderData = CommanderService.GetCommander(commanderId);

        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { "CommanderInfoPopup", commanderData, CommanderInfoArgs.HIRED });
        UISA.Data = GetPanelDefaultData("PopupWindow", n.Uuid);
        _bb.SetValue("UIScreenArgs", UISA);
    }

    public void SetupResearchCompleteArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        int equipId = int.Parse(n.Attributes[Notification.ATT_KEY_EQUIP_ID]);
        // The level and the equipment are both looked up from the same id.
        int equipLevelId = MilitaryService.GetEquipmentLevelFromId(equipId);

        Equipment newEquipment = MilitaryService.GetEquipmentFromId(equipId);

        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { "EquipmentReadyPopup", newEquipment, equipLevelId });
        UISA.Data = GetPanelDefaultData("PopupWindow", n.Uuid);
        _bb.SetValue("UIScreenArgs", UISA);
    }

    public void SetupCraftItemCompleteArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        int itemId = int.Parse(n.Attributes[Notification.ATT_KEY_ITEM_ID]);
        Belvevik.Kotr.Model.Items.ItemSpec itemSpec = CraftingService.GetItemSpec(itemId);
        // When no spec is found, the set is null but the item id is still passed.
        Belvevik.Kotr.Model.Items.ItemSet itemSet = itemSpec != null ? itemSpec.Set : null;

        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { "CraftItemReadyPopup", itemSet, itemId });
        UISA.Data = GetPanelDefaultData("PopupWindow", n.Uuid);
        _bb.SetValue("UIScreenArgs", UISA);
    }

    public void SetupLevelUpArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        string level = n.Attributes[Notification.ATT_KEY_LEVEL];
        int levelInt = SettlementService.GetLevel();
        int.TryParse(level, out levelInt);

        // A null or non-numeric premium_currency value leaves prem at 0, since TryParse writes 0
        // on failure.
        string premCurrency = n.Attributes["premium_currency"];
        int prem = 0;
        int.TryParse(premCurrency, out prem);

        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { prem, levelInt });
        // No notification UUID is attached here. The three flags are set after
        // GetPanelDefaultData, so they override whatever the default data carried.
        UISA.Data = GetPanelDefaultData("LevelUpMessage", string.Empty);
        UISA.Data.AutoAckNotifications = false;
        UISA.Data.CloseOnBgClick = false;
        UISA.Data.IgnoreBackButton = true;
        _bb.SetValue("UIScreenArgs", UISA);
    }

    public void SetupSpecialLevelUpArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        string level = n.Attributes[Notification.ATT_KEY_LEVEL];
        int levelInt = SettlementService.GetLevel();
        int.TryParse(level, out levelInt);

        string premCurrency = n.Attributes["premium_currency"];
        int prem = 0;
        int.TryParse(premCurrency, out prem);

        // Same as SetupLevelUpArgs, with the notification message added as a third argument.
        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { prem, levelInt, n.Message });
        UISA.Data = GetPanelDefaultData("SpecialLevelUp", string.Empty);
        UISA.Data.AutoAckNotifications = false;
        UISA.Data.CloseOnBgClick = false;
        UISA.Data.IgnoreBackButton = true;
        _bb.SetValue("UIScreenArgs", UISA);
    }

    public void SetupCommanderLevelUpArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        int commanderId = int.Parse(n.Attributes[Notification.ATT_KEY_COMMANDER_ID]);

        CommanderData commanderData = CommanderService.GetCommander(commanderId);

        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { "CommanderLevelPopup", commanderData });
        UISA.Data = GetPanelDefaultData("PopupWindow", n.Uuid);
        _bb.SetValue("UIScreenArgs", UISA);
    }

    public void SetupMilitarySpawnCompleteArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        int count = int.Parse(n.Attributes[Notification.ATT_KEY_SPAWNED]);
        int unitId = int.Parse(n.Attributes[Notification.ATT_KEY_UNIT_ID]);

        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { "TroopReadyPopup", MilitaryService.GetUnitSpec(unitId), count });
        UISA.Data = GetPanelDefaultData("PopupWindow", n.Uuid);
        _bb.SetValue("UIScreenArgs", UISA);
    }

    /// <summary>
    /// Returns true if we successfully set args so can display the battle report
    /// </summary>
    public bool SetupBattleCompleteArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        string battleId = n.Attributes[Notification.ATT_KEY_BATTLE_ID];

        BattleReport battleReport = BattleService.GetBattleReport(battleId);
        // On failure UIScreenArgs is left unchanged, so the caller must check the result before
        // showing anything.
        if (battleReport == null)
        {
            Logger.LogUi(LogLevel.ERROR, string.Format("<b>ERROR</b> Got battle_complete notification {0} but could not find battle {1} in the model", n.Uuid, battleId));
            return false;
        }

        // Passes the id from the found report rather than the raw attribute string.
        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { battleReport.Id });
        UISA.Data = GetPanelDefaultData("BattleReport", n.Uuid);
        _bb.SetValue("UIScreenArgs", UISA);

        return true;
    }

    public void SetupRealmCollapsedArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");
        // The screen receives no positional arguments, only Data.
        UIScreenArgs UISA = new UIScreenArgs(new List<object>() { });
        UISA.Data = GetPanelDefaultData("RealmDevouredScreen", n.Uuid);
        _bb.SetValue("UIScreenArgs", UISA);
    }

	/// <summary>
	/// Turns the current args into a panel. It needs args.Data, which the game-news and
	/// login-report setups leave null.
	/// </summary>
	public void SetScreenArgsAsPanel()
	{
		UIScreenArgs args = _bb.GetValue<UIScreenArgs>("UIScreenArgs");
		if (args == null)
		{
			Logger.LogUi(LogLevel.ERROR, "SetScreenArgsAsPanel(): No Screen Args in the BB");
			return;
		}
		args.Data.TypeOfUI = UITypes.PANEL;
		_bb.SetValue("UIScreenArgs", args);
	}

    /// <summary>
    /// Yields whatever CloseAllOpenUI returns, so a coroutine running this waits on the state
    /// manager closing its UI.
    /// </summary>
    public IEnumerator CloseAllIOpenUI()
    {
        yield return _stateManager.CloseAllOpenUI();
    }

    /// <summary>
    /// A missing or non-numeric world_x or world_y becomes 0. For example, 40 and 7 give
    /// MapPoint(40, 7), whose world id is then looked up.
    /// </summary>
    public void SetProvenceUpSceneArgs()
    {
        Notification n = _bb.GetValue<Notification>("Notification");

        int itr_x = 0;
        int itr_y = 0;
        int.TryParse(n.Attributes["world_x"], out itr_x);
        int.TryParse(n.Attributes["world_y"], out itr_y);

        MapPoint itr = new MapPoint(itr_x, itr_y);
        int nextWorldId = WorldMapService.GetWorldId(itr);

        // Reuses an existing SceneArgs object and clears it first, since Dictionary.Add would
        // throw on keys already present. Otherwise a new one is created.
        UISceneArgs UISA = _bb.GetValue<UISceneArgs>("SceneArgs");

        if (UISA == null)
        {
            UISA = new UISceneArgs(new Dictionary<string, object>());
        }
        else
        {
            UISA.Args.Clear();
        }

        UISA.Args.Add("next_world_id", nextWorldId);
        UISA.Args.Add("note_event", n);
        _bb.SetValue("SceneArgs", UISA);
    }
}
