/*
 * Drives the commanders screen, which shows either an army-management panel or a roster panel
 * depending on ScreenMode. Mode changes arrive from three places: the static switch request in
 * CommandersScreenEvent, history pops reported by the UI state manager, and the initialization
 * args. Each of these ends in the CurrentMode setter, which toggles the panels and broadcasts the
 * new mode. ShowUI seeds the history so that stepping back from army management lands on the
 * roster. Leaving the army panel with unsaved changes, whether by close button, background click
 * or commander switch, first opens a confirmation popup.
 */
using System;
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events;
using Belvevik.StateManager.Client.Events;

[RequireComponent(typeof(CachedUIMediatorManager))]
public class CommandersScreen : MonoBehaviour, IUIManaged
{
    /// <summary>
    /// Each value's integer is stored as a HistoryState id and cast back when history changes, so
    /// the order of these values is what saved states refer to.
    /// </summary>
    public enum ScreenMode
    {
        ARMY_MANAGEMENT,
        ROSTER,
        ARMY_MANAGEMENT_EDIT_TROOPS,
        ARMY_MANAGEMENT_RENT_LOOT_SLOTS,
        ARMY_MANAGEMENT_COLLECT_LOOT
    }

    public static readonly string RES_ID = "CommandersScreen";
    private static readonly string CONFIRM_CANCEL_RESOURCE_ID = "ConfirmCancelArmyChanges";
    private static readonly string LOSE_CHANGES_LOC_KEY = "lose_changes_close_screen";
    [SerializeField]
    private UIEventListener _closeButton;
    [SerializeField]
    private TweenGroup _showHideTween;
    [SerializeField]
    private PrefabInstantiator _armyManagementHolder;
    [SerializeField]
    private PrefabInstantiator _rosterHolder;
    private CommanderArmyPanel _commanderArmyPanel;
    private CommanderRosterPanel _commanderRosterPanel;

    private IUIStateManager _stateManager;
    private CachedUIMediatorManager _widgetMediatorManager;

    /// <summary>
    /// Args for the current mode; they are assigned before CurrentMode so the changed event carries
    /// them.
    /// </summary>
    private object[] _viewArgs;

    /// <summary>
    /// Commander id held while the confirmation popup is open; it stays -1 until a switch is
    /// requested with unsaved changes.
    /// </summary>
    private int _commanderSwitchId = -1;

    private UIAtlas _commanderBustsAtlas;
    private UIAtlas _troopSlotsAtlas;
    private UIAtlas _lootAtlas;

    /// <summary>
    /// Keeps its default value when InitUIFromCache receives anything other than exactly one arg.
    /// ShowUI records it as the args of the first history state, and ReturnUIToCache reads it to
    /// decide whether the busts atlas is unloaded.
    /// </summary>
    private CommanderScreenArgs _initArgs = default(CommanderScreenArgs);
    private ScreenMode _mode;

    public ScreenMode CurrentMode
    {
        get
        {
            return _mode;
        }
        set
        {
            // Assigning the mode that is already current does nothing: the panels are not updated
            // and no event is raised.
            if (_mode != value)
            {
                _mode = value;
                UpdateScreenMode();
                CommandersScreenEvent.TriggerOnScreenModeChanged(_mode, _viewArgs);
            }
        }
    }

    private void Awake()
    {
        // Removing before adding means the handler is never registered twice; the same pattern is
        // used for every subscription below.
        CommandersScreenEvent.OnSetScreenModeDelegate -= OnScreenModeSwitched;
        CommandersScreenEvent.OnSetScreenModeDelegate += OnScreenModeSwitched;
        _widgetMediatorManager = gameObject.GetComponent<CachedUIMediatorManager>();
        _stateManager = ClientSingleton.Instance.UIStateManager;
        _closeButton.onClick -= OnCloseClick;
        _closeButton.onClick += OnCloseClick;
        _commanderRosterPanel = _rosterHolder.InstantiatePrefab<CommanderRosterPanel>();
        _commanderArmyPanel = _armyManagementHolder.InstantiatePrefab<CommanderArmyPanel>();
        _commanderArmyPanel.onCommanderSwitch -= OnCommanderSwitch;
        _commanderArmyPanel.onCommanderSwitch += OnCommanderSwitch;
        _widgetMediatorManager.InitWidgetList();
    }

    private void OnDestroy()
    {
        CommandersScreenEvent.OnSetScreenModeDelegate -= OnScreenModeSwitched;
    }

    /// <summary>
    /// Reacts only to removals for this screen, that is, a state popped off its history, and
    /// restores the mode and args of the new state. Example: with ROSTER beneath ARMY_MANAGEMENT,
    /// popping the army state gives newState.id 1, so CurrentMode becomes ROSTER.
    /// </summary>
    private void OnScreenStateChanged(string resourceId, bool added, HistoryState oldState, HistoryState newState, int stateSizeRemaining)
    {
        if (!added && resourceId.Equals(CommandersScreen.RES_ID) && newState.IsValid())
        {
            _viewArgs = newState.args;
            CurrentMode = (ScreenMode)newState.id;
        }
    }

    /// <summary>
    /// Handles requests made through TriggerSetScreenMode. With recordHistory set, the mode and its
    /// args are pushed as a history state; without it, the topmost state is popped instead, so a
    /// non-recorded switch also drops one history step.
    /// </summary>
    private void OnScreenModeSwitched(ScreenMode mode, bool recordHistory, params object[] args)
    {
        if(recordHistory)
        {
            HistoryState state = new HistoryState((int)mode);
            state.args = args;
            _stateManager.PushTopmostScreenState(state);
        } else
        {
            _stateManager.PopTopmostScreenState();
        }

        _viewArgs = args;
        CurrentMode = mode;
    }

    /// <summary>
    /// With unsaved army edits the switch is postponed: the id is kept and a confirmation popup is
    /// shown, whose answer reaches HandleCommanderSwitch.
    /// </summary>
    private void OnCommanderSwitch(int commanderId)
    {
        if (_commanderArmyPanel.HasArmyChanged)
        {
            _commanderSwitchId = commanderId;
            GameObject confirmPopup = _stateManager.InstantiateUI(CommandersScreen.CONFIRM_CANCEL_RESOURCE_ID, new object[] { new ConfirmCancelArmyChanges.HandlePopupDelegate(HandleCommanderSwitch), CommandersScreen.LOSE_CHANGES_LOC_KEY });
            _stateManager.ShowUI(confirmPopup);
        }
        else
        {
            _commanderArmyPanel.SwitchCommander(commanderId);
        }
    }

    #region IUIManaged Methods

    public void InitUIFromCache(object[] args)
    {
        UIStateManagerEvents.OnPanelBackgroundClickDelegate -= OnPanelBackgroundClick;
        UIStateManagerEvents.OnPanelBackgroundClickDelegate += OnPanelBackgroundClick;
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate -= OnScreenStateChanged;
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate += OnScreenStateChanged;
        _commanderBustsAtlas = TextureManager.LoadUIAtlas("ngui_atlases/commander_busts_atlas");
        _troopSlotsAtlas = TextureManager.LoadUIAtlas("ngui_atlases/troop_slot_atlas");
        _lootAtlas = TextureManager.LoadUIAtlas("ngui_atlases/loot_chest_atlas");
        _commanderRosterPanel.SetAtlasRefs(_commanderBustsAtlas, _lootAtlas);
        _commanderArmyPanel.SetAtlasRefs(_commanderBustsAtlas, _troopSlotsAtlas, _lootAtlas);
        _commanderRosterPanel.AnimateToUnlockableCommander = false;
        _widgetMediatorManager.CreateMediators();

        // A single arg must be a CommanderScreenArgs, and the cast throws if it is any other type.
        // Any other count opens the roster.
        if (args.Length == 1)
        {
            _initArgs = (CommanderScreenArgs)args[0];

            // The setter skips all work when the mode is unchanged, so the panels are updated and
            // the event is raised explicitly as well; here the event carries the whole init args
            // array.
            CurrentMode = _initArgs.mode;
            _commanderRosterPanel.AnimateToUnlockableCommander = _initArgs.rosterAnimateToUnlockableCommander;
            UpdateScreenMode();
            CommandersScreenEvent.TriggerOnScreenModeChanged(_mode, args);
        }
        else
        {
            CurrentMode = ScreenMode.ROSTER;
            UpdateScreenMode();
            CommandersScreenEvent.TriggerOnScreenModeChanged(_mode);
        }
    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        // Rebuilds the completion callback as a TweenGroup delegate from the same target and
        // method; Delegate.CreateDelegate throws if the two signatures do not match.
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(true);
        // When the screen opens straight into an army mode, a ROSTER state is pushed first so that
        // going back shows the roster. Example: opening in ARMY_MANAGEMENT_EDIT_TROOPS pushes
        // ROSTER, then EDIT_TROOPS with _initArgs.
        if (CurrentMode == ScreenMode.ARMY_MANAGEMENT ||
            CurrentMode == ScreenMode.ARMY_MANAGEMENT_RENT_LOOT_SLOTS ||
            CurrentMode == ScreenMode.ARMY_MANAGEMENT_EDIT_TROOPS ||
            CurrentMode == ScreenMode.ARMY_MANAGEMENT_COLLECT_LOOT)
        {
            HistoryState state = new HistoryState((int)ScreenMode.ROSTER);
            _stateManager.PushTopmostScreenState(state);
        }
        HistoryState armyState = new HistoryState((int)_mode);
        armyState.args = new object[] { _initArgs };
        _stateManager.PushTopmostScreenState(armyState);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        _showHideTween.onFinished = (TweenGroup.AllTweensCompleted)Delegate.CreateDelegate(typeof(TweenGroup.AllTweensCompleted), callback.Target, callback.Method);
        _showHideTween.Play(false);
        // The army panel is reset as soon as the hide animation starts.
        _commanderArmyPanel.Reset();
    }

    public void ReturnUIToCache()
    {
        _widgetMediatorManager.ResetMediators();
        // The panels drop their atlas references before the atlases are unloaded.
        _commanderRosterPanel.SetAtlasRefs(null, null);
        _commanderArmyPanel.SetAtlasRefs(null, null, null);

        // The busts atlas stays loaded when the init args ask for it; without init args the
        // default value of _initArgs decides.
        if(!_initArgs.shouldNotUnloadCommanderBusts)
            TextureManager.UnloadUIAtlas(_commanderBustsAtlas);
        TextureManager.UnloadUIAtlas(_troopSlotsAtlas);
        TextureManager.UnloadUIAtlas(_lootAtlas);
        // Undoes the subscriptions made in InitUIFromCache, so a cached screen no longer reacts to
        // background clicks or history changes.
        UIStateManagerEvents.OnPanelBackgroundClickDelegate -= OnPanelBackgroundClick;
        UIStateManagerEvents.OnScreenHistoryStateChangeDelegate -= OnScreenStateChanged;
    }

    #endregion

    private void OnCloseClick(GameObject go)
    {
        // Closes at once when the roster is showing or the army is unchanged; otherwise it asks
        // first, and HandlePopupCloseWindowResult closes the screen whatever the answer.
        if (_commanderRosterPanel.gameObject.activeSelf || !_commanderArmyPanel.HasArmyChanged) {
            _stateManager.HideUI(gameObject);
        } else {
			GameObject confirmPopup = _stateManager.InstantiateUI(CommandersScreen.CONFIRM_CANCEL_RESOURCE_ID, new object[] { new ConfirmCancelArmyChanges.HandlePopupDelegate(HandlePopupCloseWindowResult), CommandersScreen.LOSE_CHANGES_LOC_KEY });
			_stateManager.ShowUI(confirmPopup);
        }
    }

    private void OnInvalidChangeCallback(Alert.Action action)
    {
        if (action == Alert.Action.confirmed)
        {
            _stateManager.HideUI(gameObject);
        }
    }

    private void OnInvalidChangeCommanderSwitchCallback(Alert.Action action)
    {
        if (action == Alert.Action.confirmed)
        {
            _commanderArmyPanel.SwitchCommander(_commanderSwitchId);
        } else {
            _commanderArmyPanel.DontSwitchCommander();
        }
    }

    private void OnPanelBackgroundClick()
    {
        // Only the topmost UI handles the click, and it goes through OnCloseClick so unsaved
        // changes still trigger the prompt.
        if (_stateManager.IsOnTop(gameObject.GetComponent<UIController>()))
        {
            OnCloseClick(_closeButton.gameObject);
        }
    }

    private void HandlePopupCloseWindowResult(bool yes)
    {
        // Yes submits the army changes before hiding; no hides the screen without submitting them.
        if (yes)
        {
            _commanderArmyPanel.SubmitChanges();
        }
        _stateManager.HideUI(gameObject);
    }
    
    private void HandleCommanderSwitch(bool yes)
    {
        // Either answer switches commander; yes submits the pending army edits first.
        if (yes)
        {
            _commanderArmyPanel.SubmitChanges();
        }
        _commanderArmyPanel.SwitchCommander(_commanderSwitchId);
    }

    private void UpdateScreenMode()
    {
        // The army panel is active in all four ARMY_MANAGEMENT modes and the roster panel only in
        // ROSTER, so exactly one of the two is visible.
        _commanderArmyPanel.gameObject.SetActive(CurrentMode == ScreenMode.ARMY_MANAGEMENT ||
            CurrentMode == ScreenMode.ARMY_MANAGEMENT_RENT_LOOT_SLOTS ||
            CurrentMode == ScreenMode.ARMY_MANAGEMENT_EDIT_TROOPS ||
            CurrentMode == ScreenMode.ARMY_MANAGEMENT_COLLECT_LOOT);
        _commanderRosterPanel.gameObject.SetActive(CurrentMode == ScreenMode.ROSTER);
    }
}
