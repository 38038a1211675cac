/*
 * Drives one commander tile, made of a StatusButton and a CommanderBottom strip on the same
 * GameObject. It turns commander data into a name, a thumbnail, a state label, a progress bar,
 * overlays and a bottom strip that holds the level, the district, status text or an action button.
 * Callers set the view mode with SetState before calling SetCommanderData, because that mode picks
 * between the grid layout and the full status layout. Clicks on the button reach callers through
 * OnSelectedCallback. A static state-change request event turns on a spinner on the matching tile,
 * and the next SetCommanderData turns it off. The Show* methods overwrite parts of the tile for
 * the locked, empty, rostered and action-button cases.
 */
using UnityEngine;
using System;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Commander = Belvevik.Kotr.Events.Commander;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

[RequireComponent(typeof(StatusButton))]
[RequireComponent(typeof(CommanderBottom))]
public class CommanderStateView : MonoBehaviour
{
    public delegate void CommanderStatusButtonSelected(CommanderStateView view);

    public enum State
    {
        Normal,
        GridView
    }

    public enum ButtonState : int
    {
        NoButton,
        Add,
        Replace,
        Remove,
        Assign
    }

    /// <summary>
    /// Color of the state label under the thumbnail in most normal-view states; changing it through
    /// SetDefaultStatusColor only affects later SetCommanderData calls.
    /// </summary>
    private Color _defaultStateColor = Utilities.KOTR_LightGrey_Color;
    
    /// <summary>
    /// Stays -2 until data arrives; SetCommanderData writes 0 for null data and the commander's Id
    /// otherwise, and the name keys, sprite name and spinner matching are all built from it.
    /// </summary>
    public int CommanderId = -2;
    [SerializeField] private BaseTutorialStateHandler _tutorialHandler;

    [SerializeField] private GameObject _spinnerWheel;
    [SerializeField] private GameObject _killStreakPlus;
    [SerializeField] private GameObject _killStreakLost;

    public CommanderStatusButtonSelected OnSelectedCallback;

    private State _state;
    /// <summary>
    /// Changed only by the Show*Button methods; SetCommanderData and SetData rewrite the bottom
    /// strip without touching it, so ActionState reports the last button shown.
    /// </summary>
    private ButtonState _buttonState;
    private StatusButton _statusButton;
    private CommanderBottom _commanderBottom;

    public bool IsPVECommander = false;

    void Awake()
    {
        _statusButton = GetComponent<StatusButton>();
       

        // Clicks reach callers only through CommanderSelected, which passes this view to
        // OnSelectedCallback when one is set.
        _statusButton.onClick += CommanderSelected;

        _commanderBottom = GetComponent<CommanderBottom>();

        // The delegate is static, so OnDestroy must remove this handler or the event would keep
        // calling into a destroyed view.
        Commander.OnCommanderStateChangeRequestedDelegate += OnCommanderStateChangeRequested;
    }

    void OnDestroy()
    {
        Commander.OnCommanderStateChangeRequestedDelegate -= OnCommanderStateChangeRequested;
    }

    private void CommanderSelected(GameObject statusButtonGo)
    {
        if (OnSelectedCallback != null)
        {
            OnSelectedCallback(this);
        }
    }

    public State ViewState
    {
        get { return _state; }
    }

    public ButtonState ActionState
    {
        get { return _buttonState; }
    }

    public void SetState(State state)
    {
        _state = state;
    }

	/// <summary>
	/// The key prefix depends on IsPVECommander: id 7 gives commander_name_CMD_7 or
	/// pve_commander_name_CMD_7, which is then localized and upper-cased.
	/// </summary>
	public string GetCommanderName()
	{
	    if (!IsPVECommander)
	    {
	        return L10NUtils.Localize("commander_name_CMD_" + CommanderId).ToUpperDigit();
	    }
	    else
	    {
            return L10NUtils.Localize("pve_commander_name_CMD_" + CommanderId).ToUpperDigit();
	    }

	}

    /// <summary>
    /// A zero or negative remaining time yields an empty string instead of a formatted duration.
    /// </summary>
    private string ShowTime(long time)
    {
        if (time <= 0) return string.Empty;

        return L10NUtils.LocalizeTime(time, false);
    }

    /// <summary>
    /// Fills the bottom strip, which stays empty in grid view. IsHealing is checked before the
    /// state, so a healing commander shows its healing time whatever its state. Otherwise the code
    /// switches on the raw server state, not on the INJURED or HEALING values that SetCommanderData
    /// derives: gathering shows the resources collected, and journeys show the journey time left.
    /// </summary>
    private void SetBottomInternals(CommanderData commander)
    {
        if (_state == State.GridView)
            _commanderBottom.state = CommanderBottom.State.Empty;
        else
        {
            if (commander.Commander.IsHealing)
            {
                _commanderBottom.state = CommanderBottom.State.Status;
                _commanderBottom.SetStatusText(ShowTime(commander.Commander.HealingTimeLeft));
            }
            else
            {
                switch (commander.Commander.State)
                {
                    // Unlisted states, including the INJURED state SetCommanderData derives, fall
                    // through to an empty strip.
                    default:
                    case CommanderState.DEFENDING:
                    case CommanderState.IDLE:
                        _commanderBottom.state = CommanderBottom.State.Empty;
                        break;
                    case CommanderState.GATHERING:
                        _commanderBottom.state = CommanderBottom.State.Status;
                        _commanderBottom.SetStatusText(commander.ResourcesCollected.ToString());
                        break;
                    case CommanderState.HEALING:
                        _commanderBottom.state = CommanderBottom.State.Status;
                        _commanderBottom.SetStatusText(ShowTime(commander.Commander.HealingTimeLeft));
                        break;
                    case CommanderState.ATTACKING:
                    case CommanderState.RETURNING:
                    case CommanderState.TRAVELLING:
                        _commanderBottom.state = CommanderBottom.State.Status;
                        _commanderBottom.SetStatusText(ShowTime(commander.Commander.JourneyTimeLeft));
                        break;
                }
            }
        }
    }


    public void SetDefaultStatusColor(Color color)
    {
        _defaultStateColor = color;
    }

    public void SetKillStreakState(bool gained, bool lost)
    {
        _killStreakPlus.SetActive(gained);
        _killStreakLost.SetActive(lost);
    }

    /// <summary>
    /// Null data only resets CommanderId to 0 and leaves every visual as it was.
    /// </summary>
    public void SetCommanderData(CommanderData commander)
    {
        if (commander == null)
        {
            CommanderId = 0;
            return;
        }

        // With KillStreak 2 the plus marker shows; with 0 or less the lost marker shows instead.
        _killStreakPlus.SetActive((commander.KillStreak > 0));
        _killStreakLost.SetActive((commander.KillStreak < 1));

        // Hides the spinner that OnCommanderStateChangeRequested turned on, since fresh data
        // answers the pending request.
        _spinnerWheel.SetActive(false);

        CommanderId = commander.Id;

        // Registers this tile with the tutorial handler under a shared field name, told apart by
        // the commander id.
        _tutorialHandler.FieldName = "tut_commander_button";
        _tutorialHandler.AdditionalInfo = CommanderId;
        _tutorialHandler.Value = null;
        _tutorialHandler.ReadyToRegister = true;

        _commanderBottom.SetLevel(L10NUtils.LocalizeNumber(commander.Level.Id));

		// Branch order matters: a locked commander wins over everything else, and an id of 0 only
		// logs a warning and leaves the button as it was. Only after those checks does _state pick
		// the grid layout or the full layout.
		if (commander.IsLocked)
		{
            _statusButton.SetImageSprite("65_thumb_locked");
            _statusButton.SetTopText(L10NUtils.Localize("commander_state_locked"));
	        _statusButton.SetBottomText(string.Empty);

	        _commanderBottom.state = CommanderBottom.State.Empty;
	        _commanderBottom.SetDistrictDefending(null);
	        _commanderBottom.ShowLevel(false);
		}
       
        else if (commander.Id == 0)
        {
            Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.WARN, "commander has id 0.");
        }
            
        else if (_state == State.GridView)
        {
	        _statusButton.SetTopText(GetCommanderName());
	        _statusButton.SetBottomText(string.Empty);
	        _statusButton.SetImageSprite(GetCommanderSpriteName());
	        _statusButton.EnableOverlaySprite(false);
	        _statusButton.EnableOutOfActionSprite(false);
	        _statusButton.Progress = 0;

	        _commanderBottom.SetDistrictDefending(null);
	        _commanderBottom.ShowLevel(true);

		    // Grid tiles tint rostered commanders light grey and all others white.
		    if (commander.IsRostered)
			{
				//LightGrey
				_statusButton.SetImageColor(Utilities.KOTR_LightGrey_Color);
			}
			else
			{
				//white
				_statusButton.SetImageColor(Color.white);	
			}
        }
        else
        {
	        _statusButton.SetTopText(GetCommanderName());
            _statusButton.SetImageSprite(GetCommanderSpriteName());

            // Stays 0 for IDLE, so an idle commander shows an empty bar.
            float progress = 0;
            CommanderState state = commander.Commander.State;

            // The injured overlay follows IsInjured in every state, separately from the derived
            // state below.
            _statusButton.EnableOverlaySprite(commander.Commander.IsInjured);
            
            // An injured commander sitting at home is shown as INJURED, so it gets the heal-related
            // label and progress bar; injured commanders in other states keep their state.
            if (commander.Commander.IsInjured && state == CommanderState.IDLE)
            {
                state = CommanderState.INJURED;
            }
            
            // Healing overrides every other state, including the INJURED substitution above.
            if (commander.Commander.IsHealing)
            {
                state = CommanderState.HEALING;
            }

            // Uses the derived state, so an injured idle commander or a healing commander hides
            // its level.
            if (state == CommanderState.DEFENDING || state == CommanderState.IDLE)
            {
                _commanderBottom.ShowLevel(true);
            }
            else
            {
                _commanderBottom.ShowLevel(false);
            }

            if (state == CommanderState.DEFENDING)
            {
                _commanderBottom.SetDistrictDefending(commander.DefendingDistrict);
            }
            else
            {
                _commanderBottom.SetDistrictDefending(null);
            }

            SetBottomInternals(commander);

	        bool outOfAction = false;

            // The label key is built from the derived state's enum name, for example
            // commander_states_label_TRAVELLING or commander_states_label_INJURED.
            _statusButton.SetBottomText(L10NUtils.Localize(string.Format("commander_states_label_{0}", state.ToString())));
            switch (state)
            {
                // Journeys fill by JourneyCompletion: travelling and attacking in blue, returning
                // in white.
                case CommanderState.TRAVELLING:
                    progress = commander.Commander.JourneyCompletion;
                    _statusButton.SetProgressColor(Utilities.KOTR_Blue_Color);
                    _statusButton.SetBottomTextColor(_defaultStateColor);
                    break;
                case CommanderState.DEFENDING:
                    _statusButton.SetBottomTextColor(_defaultStateColor);
                    progress = commander.Commander.InjuredPercentage;
                    _statusButton.SetProgressColor(Utilities.KOTR_Red_Color);
                    _statusButton.SetBottomTextColor(_defaultStateColor);

                    // The out-of-action sprite is shown only for DEFENDING or INJURED commanders
                    // flagged IsOutOfAction.
                    if (commander.Commander.IsOutOfAction)
                    {
	                    outOfAction = true;
                    }
                    break;
                case CommanderState.GATHERING:
                    _statusButton.SetBottomTextColor(_defaultStateColor);
                    progress = commander.CarryCapacityProgress;
                    _statusButton.SetProgressColor(Utilities.KOTR_Green_Color);
                    break;
                // HEALING sets no bottom text color, so the label keeps whatever color an earlier
                // call left.
                case CommanderState.HEALING:
                    progress = commander.Commander.HealingCompletion;
                    _statusButton.SetProgressColor(Utilities.KOTR_Red_Color);
                    break;
                case CommanderState.IDLE:
                    _statusButton.SetBottomTextColor(_defaultStateColor);
                    break;
                case CommanderState.RETURNING:
                    progress = commander.Commander.JourneyCompletion;
                    _statusButton.SetProgressColor(Color.white);
                    _statusButton.SetBottomTextColor(_defaultStateColor);
                    break;
                case CommanderState.ATTACKING:
                    progress = commander.Commander.JourneyCompletion;
                    _statusButton.SetProgressColor(Utilities.KOTR_Blue_Color); 
                    _statusButton.SetBottomTextColor(_defaultStateColor);
                    break;
                case CommanderState.INJURED:
                    progress = commander.Commander.InjuredPercentage;
                    _statusButton.SetProgressColor(Utilities.KOTR_Red_Color);
                    _statusButton.SetBottomTextColor(_defaultStateColor);

                    if (commander.Commander.IsOutOfAction)
                    {
	                    outOfAction = true;
                    }
                    break;
            }

	        _statusButton.EnableOutOfActionSprite(outOfAction);
            _statusButton.Progress = progress;
        }
    }
    
    public void SetCommanderColor(Color color)
    {
        _statusButton.SetImageColor(color);
    }

    public void SetLevel(int level)
    {
        _commanderBottom.SetLevel(L10NUtils.LocalizeNumber(level));
    }

    /// <summary>
    /// A lighter fill for a tile known only by its id and injury fraction. With 0.5 the overlay
    /// shows, out-of-action stays off and the red bar is half full; out-of-action needs exactly 1.
    /// With 0 neither sprite is touched, so both keep their earlier state.
    /// </summary>
    public void SetData(int commanderId, float injuredPercentage, bool pveCommander = false)
    {
        CommanderId = commanderId;
        // Set before the name and sprite calls below, because both of them read it.
        IsPVECommander = pveCommander;

        if (injuredPercentage > 0f)
        {
            _statusButton.EnableOverlaySprite(true);
            _statusButton.EnableOutOfActionSprite(injuredPercentage == 1f);
        }

        _statusButton.SetBottomText(string.Empty);
        _commanderBottom.state = CommanderBottom.State.Empty;
        _statusButton.SetTopText(GetCommanderName());
        _statusButton.SetImageSprite(GetCommanderSpriteName());
        _statusButton.SetProgressColor(Utilities.KOTR_Red_Color);
        _statusButton.Progress = injuredPercentage;
    }

    /// <summary>
    /// Remove and Replace use the blue strip, Add and Assign the green one; each also records its
    /// ButtonState for ActionState.
    /// </summary>
    public void ShowRemoveButton()
    {
        _commanderBottom.state = CommanderBottom.State.ButtonBlue;
        _commanderBottom.SetButtonText(L10NUtils.Localize("commander_button_remove"));
        _buttonState = ButtonState.Remove;
    }

    public void ShowReplaceButton()
    {
        _commanderBottom.state = CommanderBottom.State.ButtonBlue;
        _commanderBottom.SetButtonText(L10NUtils.Localize("commander_button_replace"));
        _buttonState = ButtonState.Replace;
    }

    public void ShowAddButton()
    {
        _commanderBottom.state = CommanderBottom.State.ButtonGreen;
        _commanderBottom.SetButtonText(L10NUtils.Localize("commander_button_add"));
        _buttonState = ButtonState.Add;
    }

    public void ShowAssignButton()
    {
        _commanderBottom.state = CommanderBottom.State.ButtonGreen;
        _commanderBottom.SetButtonText(L10NUtils.Localize("commander_button_assign"));
        _buttonState = ButtonState.Assign;
    }

    public void ShowNoButton()
    {
        _commanderBottom.state = CommanderBottom.State.Empty;
        _buttonState = ButtonState.NoButton;
    }

    public void ShowBottomTextBg(bool visible)
    {
        _commanderBottom.ShowBottomTextBg(visible);
    }

    /// <summary>
    /// All PvE commanders share one sprite whatever their id; others use the id, for example
    /// commander_65_thumb_7.
    /// </summary>
    public string GetCommanderSpriteName()
    {
        if (!IsPVECommander)
        {
            return "commander_65_thumb_" + CommanderId;
        }
        else
        {
           return "commander_65_thumb_orc_01";
        }
    }

    /// <summary>
    /// Shows a locked slot with generic locked text and no level, unlike ShowLockedState, which
    /// keeps the commander's name and level.
    /// </summary>
    public void ShowLockedSlotState()
    {
        _commanderBottom.ShowLevel(false);
        _commanderBottom.SetDistrictDefending(null);
        _statusButton.SetImageSprite("65_thumb_locked");
        _statusButton.EnableOverlaySprite(false);
        _statusButton.EnableOutOfActionSprite(false);
        _statusButton.Progress = 0f;
        _statusButton.SetTopText(L10NUtils.Localize("commander_state_locked").ToUpperDigit());
        _statusButton.SetBottomText(string.Empty);
    }

    /// <summary>
    /// Also hides the spinner, since an empty slot has no commander to wait on.
    /// </summary>
    public void ShowEmptySlotState()
    {
        _commanderBottom.ShowLevel(false);
        _commanderBottom.SetDistrictDefending(null);
        _statusButton.SetImageSprite("65_thumb_empty");
        _statusButton.EnableOverlaySprite(false);
        _statusButton.EnableOutOfActionSprite(false);
        _statusButton.Progress = 0f;
        _statusButton.SetTopText(L10NUtils.Localize("troop_button_empty").ToUpperDigit());
        _statusButton.SetBottomText(string.Empty);
        _spinnerWheel.SetActive(false);
    }

    public void ShowLockedState()
    {
        _commanderBottom.ShowLevel(true);
        _commanderBottom.SetDistrictDefending(null);
        _statusButton.SetImageSprite("65_thumb_locked");
        _statusButton.EnableOverlaySprite(false);
        _statusButton.EnableOutOfActionSprite(false);
        _statusButton.Progress = 0f;
        _statusButton.SetTopText(GetCommanderName());
        _statusButton.SetBottomText(string.Empty);
    }

    /// <summary>
    /// Leaves the level, district and bottom strip as they were.
    /// </summary>
    public void ShowRosteredGridState()
    {
        _statusButton.SetImageSprite(GetCommanderSpriteName());
        _statusButton.EnableOverlaySprite(false);
        _statusButton.EnableOutOfActionSprite(false);
        _statusButton.Progress = 0f;
        _statusButton.SetTopText(GetCommanderName());
        _statusButton.SetBottomText(string.Empty);
        _statusButton.SetImageColor(Color.white);
    }

    public void SetXPGained(string xpGained)
    {
        _commanderBottom.SetXPGained(xpGained);
    }

	/// <summary>
	/// Shows the spinner only on an active tile whose commander matches; inactive tiles ignore the
	/// request.
	/// </summary>
	public void OnCommanderStateChangeRequested(int commanderID)
	{
		if (CommanderId == commanderID && gameObject.activeSelf)
		{
			_spinnerWheel.SetActive(true);
		}
	}
}
