/*
 * Fills a commander detail panel that shows one group at a time, chosen by a display state derived
 * from the commander. The groups are roster text for idle, district defense info, target and
 * journey info, healing cost with a heal button, or a healing progress bar with speed-up buttons.
 * SetData derives that state and loads the fixed content; UpdateData is then called repeatedly to
 * refresh progress, timers, affordability and speed-up costs for that same state. When a timer
 * runs out, onRefreshNeeded is raised at most once per SetData. When the healing bar reaches zero,
 * CommanderService is asked to mark the commander healed.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Shared.Mil2;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Context;
using System;


public class CommanderStatus : MonoBehaviour
{
    private static readonly string STATUS_LOC_KEY = "commander_states_title";
    private static readonly string INJURED_LOC_KEY = "commander_states_title_injured";
    private static readonly string HEALING_LOC_KEY = "commander_states_title_healing";
    private static readonly string HEAL_BUTTON_LOC_KEY = "commander_states_heal_button";
    private static readonly string CANNOT_HEAL_LOC_KEY = "cannot_heal";

    [SerializeField]
    private UILabel _titleLabel;

    [SerializeField]
    private GameObject _rosterGroup;
    [SerializeField]
    private UILabel _rosterTitle;
    [SerializeField]
    private UILabel _rosterText;

    [SerializeField]
    private GameObject _defendingGroup;
    [SerializeField]
    private CommanderDefenseInfo _defenseInfo;

    [SerializeField]
    private PrefabInstantiator _targetInfoHolder;
    private CommanderTargetInfo _targetInfoWidget;

    [SerializeField]
    private GameObject _injuredGroup;
    [SerializeField]
    private PrefabInstantiator _resourceWidgetHolder;
    private ResourcesWidget _resourcesWidget;
    [SerializeField]
    private PrefabInstantiator _healButtonHolder;
    private TimeButton _healButton;
    [SerializeField]
    private PrefabInstantiator _buyResourcesHolder;
    private BuyResourcesButton _buyResourcesButton;

    [SerializeField]
    private GameObject _healingGroup;
    [SerializeField]
    private PrefabInstantiator _premiumButtonHolder;
    [SerializeField]
    private PrefabInstantiator _silverButtonHolder;
    [SerializeField]
    private SimpleProgressBar _healProgressBar;
    [SerializeField]
    private UILabel _healProgressBarLabel;
    private PremiumButton _speedHealButton;
    private SilverSpeedupButton _silverSpeedHealButton;

    private CommanderState _state;
    /// <summary>
    /// Looked up at the end of Awake and used only to mark a commander healed when the healing bar
    /// runs out.
    /// </summary>
    private CommanderService CommanderService;

    public UIEventListener.VoidDelegate onRefreshNeeded;

    /// <summary>
    /// Latch for NotifyRefreshNeeded; SetData clears it, so each new data set can raise
    /// onRefreshNeeded at most once.
    /// </summary>
    private bool _notified = false;

    /// <summary>
    /// The last healing bar value seen by UpdateData; starting at 1 lets the first drop to 0 be
    /// detected.
    /// </summary>
    private float _lastProgress = 1f;

    public CommanderState State
    {
        get
        {
            return _state;
        }
    }

    void Awake()
    {
        _targetInfoWidget = _targetInfoHolder.InstantiatePrefab<CommanderTargetInfo>();
        // Removing the handler before adding it keeps it from being attached twice.
        _targetInfoWidget.onRefreshNeeded -= OnTargetInfoRefreshNeeded;
        _targetInfoWidget.onRefreshNeeded += OnTargetInfoRefreshNeeded;

        _resourcesWidget = _resourceWidgetHolder.InstantiatePrefab<ResourcesWidget>();
        _resourcesWidget.SetFlags(true, true, false, true, true);
        _resourcesWidget.SetState(true);
        _resourcesWidget.SetTitleActive(false);

        _healButton = _healButtonHolder.InstantiatePrefab<TimeButton>();
        _healButton.SetButtonText(L10NUtils.Localize(HEAL_BUTTON_LOC_KEY));

        _buyResourcesButton = _buyResourcesHolder.InstantiatePrefab<BuyResourcesButton>();
        _buyResourcesButton.DescriptionLocaleKey = CANNOT_HEAL_LOC_KEY;
        _buyResourcesButton.gameObject.SetActive(false);

        _speedHealButton = _premiumButtonHolder.InstantiatePrefab<PremiumButton>();
        _speedHealButton.PremiumValue = 0;
        _speedHealButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;

        _silverSpeedHealButton = _silverButtonHolder.InstantiatePrefab<SilverSpeedupButton>();
        _silverSpeedHealButton.PremiumValue = 0;
        _silverSpeedHealButton.PremiumButtonType = PremiumButton.ButtonType.Speedup;
        
        // Starts as IDLE so the panel shows the roster group before any data arrives.
        _state = CommanderState.IDLE;
        _titleLabel.text = GetTitleText();

        UpdateState();

        this.CommanderService = KotrContext.Instance.ServerContext.Api.Services.GetService<CommanderService>();
    }

    private void UpdateState()
    {
        // Each group is active only for its listed states; a state outside all of these lists
        // hides all five groups.
        _rosterGroup.SetActive(_state == CommanderState.IDLE || _state == CommanderState.LOOT_IDLE);
        _defendingGroup.SetActive(_state == CommanderState.DEFENDING);
        _targetInfoHolder.gameObject.SetActive(_state == CommanderState.TRAVELLING || _state == CommanderState.ATTACKING || _state == CommanderState.RETURNING
            || _state == CommanderState.GATHERING || _state == CommanderState.HOLDING);
        _injuredGroup.SetActive(_state == CommanderState.INJURED);
        _healingGroup.SetActive(_state == CommanderState.HEALING);
    }

    public UIEventListener GetRecallButtonListener()
    {
        return _targetInfoWidget.GetRecallEventListener();
    }

    public UIEventListener GetHealButtonListener()
    {
        return _healButton.GetEventListener();
    }

    public PremiumButton GetOnPremiumButton()
    {
        return _speedHealButton;
    }

    public SilverSpeedupButton GetOnSilverPremiumButton()
    {
        return _silverSpeedHealButton;
    }

    /// <summary>
    /// Clears the buttons' busy states and marks the target info as not loaded, so HasTargetInfoYet
    /// returns false until that flag is set again.
    /// </summary>
    public void Reset()
    {
        ResetButtonStates();

        _targetInfoWidget.HasInfoYet = false;
    }

    public void ResetButtonStates()
    {
        _healButton.GetButton().OnNetworkActivityComplete();

        _speedHealButton.ResetButton();
        _silverSpeedHealButton.ResetButton();
    }

    public void SetData(CommanderStatusData data)
    {
        _notified = false;

        _state = data.commanderData.Commander.State;

        // Injury replaces the state unless the commander is loot-idle, returning, gathering or
        // holding, so an injured traveller or defender gets the heal panel; healing, checked next,
        // overrides all of these.
        if (_state != CommanderState.LOOT_IDLE &&
            _state != CommanderState.RETURNING &&
            _state != CommanderState.GATHERING &&
            _state != CommanderState.HOLDING &&
            data.commanderData.Commander.IsInjured)
        {
            _state = CommanderState.INJURED;
        }

        if (data.commanderData.Commander.IsHealing)
        {
            _state = CommanderState.HEALING;
        }

        UpdateState();

        _titleLabel.text = GetTitleText();

        if (_state == CommanderState.IDLE || _state == CommanderState.LOOT_IDLE)
        {
            // The keys come from the enum name, for example commander_states_label_IDLE_desc and
            // commander_states_label_IDLE.
            _rosterText.text = L10NUtils.Localize(string.Format("commander_states_label_{0}_desc", _state.ToString()));
            _rosterTitle.text = L10NUtils.Localize(string.Format("commander_states_label_{0}", _state.ToString()));
        }
        else if (_state == CommanderState.DEFENDING)
        {
            _defenseInfo.SetData(data.commanderData.DefendingDistrict);
        }
        else if (_state == CommanderState.TRAVELLING || _state == CommanderState.ATTACKING || _state == CommanderState.RETURNING
            || _state == CommanderState.GATHERING || _state == CommanderState.HOLDING)
        {
            _targetInfoWidget.SetData(data, _state);
        }
        else if (_state == CommanderState.INJURED)
        {
            // The healing cost is copied into a ResourceBundle, with the two remaining slots set
            // to 0.
            ResourceBundle resources = new ResourceBundle(data.commanderData.Commander.HealingCost.SilverCost,
                                                            data.commanderData.Commander.HealingCost.FoodCost,
                                                            0,
                                                            data.commanderData.Commander.HealingCost.WoodCost,
                                                            data.commanderData.Commander.HealingCost.OreCost, 0);

            _resourcesWidget.SetCosts(resources, false);
        }
    }

    /// <summary>
    /// Works from the state stored by the last SetData, so SetData must come first; states other
    /// than the journey, injured and healing ones have nothing to refresh here.
    /// </summary>
    public void UpdateData(CommanderStatusData data)
    {
        if (_state == CommanderState.TRAVELLING || _state == CommanderState.ATTACKING || _state == CommanderState.RETURNING
            || _state == CommanderState.GATHERING || _state == CommanderState.HOLDING)
        {
            _targetInfoWidget.UpdateData(CalculateProgress(data), GetProgressBarText(data));
        }
        else if (_state == CommanderState.INJURED)
        {
            bool canAfford = _resourcesWidget.UpdateCanAfford(data.kingdomResources);
            // totalHealTime is multiplied by 1000 before it reaches the button, so 90 becomes
            // 90000.
            _healButton.SetTimeRemaining(data.totalHealTime * 1000);
            _healButton.SetEnabled(canAfford);

            // The buy-resources button is shown exactly when the heal button is disabled for lack
            // of resources.
            _buyResourcesButton.gameObject.SetActive(!canAfford);
        }
        else if (_state == CommanderState.HEALING)
        {
            _speedHealButton.PremiumValue = data.commanderData.HealSpeedUpCost;
            _silverSpeedHealButton.PremiumValue = data.commanderData.SilverSpeedUpCost;

            _healProgressBar.Progress = CalculateProgress(data);
            _healProgressBarLabel.text = L10NUtils.Localize(CommanderStatus.HEALING_LOC_KEY) + " " + GetProgressBarText(data);
            // The bar counts down, because CalculateProgress returns 1 minus HealingCompletion for
            // healing.
            float progress = (float)_healProgressBar.Progress;
            // Fires only on the update where progress falls to 0 or below from a higher value:
            // with 0.02 then 0 it calls SetCommanderAsHealed once, and a following 0 does not
            // repeat the call because _lastProgress is then 0.
            if (_lastProgress > progress && progress <= 0f)
            {
                CommanderService.SetCommanderAsHealed(data.commanderData.Id);
            }
            _lastProgress = progress;
        }
    }

    public void UpdateWithTargetKingdomInfo(KingdomInfo info)
    {
        _targetInfoWidget.UpdateWithKingdomInfo(info);
    }

    public bool HasTargetInfoYet()
    {
        return _targetInfoWidget.HasInfoYet;
    }

    /// <summary>
    /// Healing shows no title, injured shows its own title, and every other state shows the generic
    /// status title.
    /// </summary>
    private string GetTitleText()
    {
        string ret = string.Empty;
        if (_state == CommanderState.HEALING)
        {
            ret = string.Empty;
        }
        else if (_state == CommanderState.INJURED)
        {
            ret = L10NUtils.Localize(CommanderStatus.INJURED_LOC_KEY);
        }
        else
        {
            ret = L10NUtils.Localize(CommanderStatus.STATUS_LOC_KEY);
        }
        
        return ret;
    }

    /// <summary>
    /// Journeys and gathering fill upward; healing returns the remaining fraction, so 30%
    /// completion gives 0.7. All other states give 0.
    /// </summary>
    private float CalculateProgress(CommanderStatusData data)
    {
        float progress = 0f;

        if (_state == CommanderState.TRAVELLING || _state == CommanderState.ATTACKING)
        {
            progress = data.commanderData.Commander.JourneyCompletion;
        }
        else if (_state == CommanderState.RETURNING)
        {
            progress = data.commanderData.Commander.JourneyCompletion;
        }
        else if (_state == CommanderState.GATHERING)
        {
            progress = data.commanderData.CarryCapacityProgress;
        }
        else if (_state == CommanderState.HEALING)
        {
            progress = 1f - data.commanderData.Commander.HealingCompletion;
        }

        return progress;
    }

    /// <summary>
    /// Besides building the text, this asks for a refresh once travel or healing time has run out;
    /// the latch in NotifyRefreshNeeded keeps that to one call per SetData, even though every
    /// UpdateData lands here.
    /// </summary>
    private string GetProgressBarText(CommanderStatusData data)
    {
        string ret = string.Empty;

        if (_state == CommanderState.TRAVELLING || _state == CommanderState.ATTACKING)
        {
            ret = L10NUtils.LocalizeTime((long)data.commanderData.Commander.TravelTimeRemaining.TotalMilliseconds,
                false);

            if (data.commanderData.Commander.TravelTimeRemaining.TotalMilliseconds <= 0d)
            {
                NotifyRefreshNeeded();
            }
        }
        else if (_state == CommanderState.RETURNING)
        {
            ret = L10NUtils.LocalizeTime((long)data.commanderData.Commander.TravelTimeRemaining.TotalMilliseconds,
                false);

            if (data.commanderData.Commander.TravelTimeRemaining.TotalMilliseconds <= 0d)
            {
                NotifyRefreshNeeded();
            }
        }
        else if (_state == CommanderState.GATHERING)
        {
            ret = L10NUtils.LocalizeNumber(data.commanderData.ResourcesCollected);
        }
        else if (_state == CommanderState.HEALING)
        {
            // Clamped at 0 so an overdue heal shows zero time instead of a negative duration.
            ret = L10NUtils.LocalizeTime(Math.Max(0L, data.commanderData.Commander.HealingTimeLeft), false);

            if (data.commanderData.Commander.HealingTimeLeft <= 0)
            {
                NotifyRefreshNeeded();
            }
        }

        return ret;
    }

    private void OnTargetInfoRefreshNeeded(GameObject go)
    {
        NotifyRefreshNeeded();
    }

    /// <summary>
    /// Reached from the timer checks and from the target info widget's own refresh event, with both
    /// sharing the same once-per-SetData latch.
    /// </summary>
    private void NotifyRefreshNeeded()
    {
        if (!_notified && onRefreshNeeded != null)
        {
            _notified = true;
            onRefreshNeeded(gameObject);
        }
    }
}
