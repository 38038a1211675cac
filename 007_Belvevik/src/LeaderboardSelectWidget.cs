/*
 * Tab and scope selector for the leaderboards. It tracks the chosen leaderboard type and realm or
 * global scope, keeps the tab and scope radio buttons in step with them, and shows a localized
 * description plus a countdown. Init must run first to set the type, scope and countdown
 * visibility, and tab clicks then change the type and refresh the description unless IgnoreInput
 * is set. SetTimeRemaining loads a countdown and cooldown flag, Update counts it down each frame,
 * and onNoTimeRemaining fires at zero on the ECONOMY or KILLS boards.
 */
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class LeaderboardSelectWidget : MonoBehaviour
{
    /// <summary>
    /// Raised from Update with this widget's GameObject once the countdown is zero on ECONOMY or
    /// KILLS; the value stays clamped at zero, so it is raised every frame after that until
    /// SetTimeRemaining loads a new time.
    /// </summary>
    public UIEventListener.VoidDelegate onNoTimeRemaining;
    [SerializeField]
    private UIEventListener _realmButton;
    [SerializeField]
    private UIEventListener _globalButton;

    [SerializeField]
    private UIEventListener _battleButton;
    [SerializeField]
    private UIEventListener _militaryButton;
    [SerializeField]
    private UIEventListener _economyButton;
    [SerializeField]
    private UIEventListener _killsButton;

    [SerializeField]
    private UILabel _descriptionLabel;
    [SerializeField]
    private UILabel _timeLabel;

    private LeaderboardType _currentLeaderboard;
    /// <summary>
    /// Set only by Init; clicks on the realm or global buttons do not change it in this class.
    /// </summary>
    private RealmGlobalWidget.Mode _scope;

    private long _timeRemaining;
    private bool _coolingDown;

    public bool IgnoreInput { get; set; }

	/// <summary>
	/// Each handler is removed before it is added, so it is never registered twice on the same
	/// listener. The realm and global listeners are not wired here; callers reach them through
	/// GetRealmEventListener and GetGlobalEventListener.
	/// </summary>
	private void Awake()
    {

        _battleButton.onClick -= OnBattleClick;
        _battleButton.onClick += OnBattleClick;
        _militaryButton.onClick -= OnMilitaryClick;
        _militaryButton.onClick += OnMilitaryClick;
        _economyButton.onClick -= OnEconomyClick;
        _economyButton.onClick += OnEconomyClick;
        _killsButton.onClick -= OnKillsClick;
        _killsButton.onClick += OnKillsClick;
    }

    private void Update()
    {
        // Frame time is truncated to whole milliseconds, e.g. a 0.0166 s frame subtracts 16 ms.
        int millis = (int)(Time.deltaTime * 1000);
        _timeRemaining -= millis;
        // Clamps at zero so the label never shows negative time: 10 ms left and a 16 ms frame
        // gives -6, stored as 0.
        _timeRemaining = (int) Mathf.Max(_timeRemaining, 0);

        _timeLabel.text = L10NUtils.LocalizeTime(_timeRemaining, false);

        if (_timeRemaining == 0 && onNoTimeRemaining != null) {
            if (_currentLeaderboard == LeaderboardType.ECONOMY || _currentLeaderboard == LeaderboardType.KILLS)
            {
                onNoTimeRemaining(gameObject);
            }
        }
    }

    /// <summary>
    /// The Is...Selected properties read the radio buttons' checked state, not _currentLeaderboard.
    /// </summary>
    public bool IsRealmSelected
    {
        get
        {
            return _realmButton.gameObject.GetComponent<RadioButton>().isChecked;
        }
    }

    public bool IsGlobalSelected
    {
        get
        {
            return _globalButton.gameObject.GetComponent<RadioButton>().isChecked;
        }
    }

    public bool IsBattleTabSelected
    {
        get
        {
            return _battleButton.gameObject.GetComponent<RadioButton>().isChecked;
        }
    }

    public bool IsMilitaryTabSelected
    {
        get
        {
            return _militaryButton.gameObject.GetComponent<RadioButton>().isChecked;
        }
    }

    public bool IsEconomyTabSelected
    {
        get
        {
            return _economyButton.gameObject.GetComponent<RadioButton>().isChecked;
        }
    }

    public bool IsKillsTabSelected
    {
        get
        {
            return _killsButton.gameObject.GetComponent<RadioButton>().isChecked;
        }
    }

    public void SelectBattleTab()
    {
        _battleButton.gameObject.GetComponent<RadioButton>().isChecked = true;
    }

    /// <summary>
    /// Resets IgnoreInput and shows the countdown label only for ECONOMY and KILLS; nothing else in
    /// this class changes that visibility until the next Init.
    /// </summary>
    public void Init(LeaderboardType selectedLeaderboard, RealmGlobalWidget.Mode selectedScope)
    {
        IgnoreInput = false;
        _currentLeaderboard = selectedLeaderboard;
        _scope = selectedScope;
        UpdateDescriptionText();

        _timeLabel.gameObject.SetActive(_currentLeaderboard == LeaderboardType.ECONOMY || _currentLeaderboard == LeaderboardType.KILLS);
        UpdateCurrentTab();
    }

    private void UpdateDescriptionText()
    {
        // The cooldown text is used only for ECONOMY and KILLS; its format string gets the red and
        // grey color codes, each followed by its end marker, as arguments 0 to 3.
        if (_coolingDown && (_currentLeaderboard == LeaderboardType.ECONOMY || _currentLeaderboard == LeaderboardType.KILLS)) {
            _descriptionLabel.text = string.Format(L10NUtils.Localize("leaderboards_screen_cooldown_description"), Utilities.COLOR_KOTR_Red, Utilities.COLOR_End, Utilities.COLOR_Grey, Utilities.COLOR_End);
        } else
        {
            // Otherwise the key comes from the enum name, e.g. MILITARY gives
            // "leaderboards_screen_description_MILITARY".
            _descriptionLabel.text = L10NUtils.Localize(string.Format("leaderboards_screen_description_{0}", _currentLeaderboard.ToString()));
        }
    }

    /// <summary>
    /// The economy tab stands for ECONOMY and the kills tab for KILLS.
    /// </summary>
    private void UpdateCurrentTab()
    {
        _battleButton.GetComponent<RadioButton>().isChecked = _currentLeaderboard == LeaderboardType.BATTLE_RATING;
        _militaryButton.GetComponent<RadioButton>().isChecked = _currentLeaderboard == LeaderboardType.MILITARY;
        _economyButton.GetComponent<RadioButton>().isChecked = _currentLeaderboard == LeaderboardType.ECONOMY;
        _killsButton.GetComponent<RadioButton>().isChecked = _currentLeaderboard == LeaderboardType.KILLS;

        _realmButton.GetComponent<RadioButton>().isChecked = (_scope == RealmGlobalWidget.Mode.REALM);
        _globalButton.GetComponent<RadioButton>().isChecked = (_scope == RealmGlobalWidget.Mode.GLOBAL);
    }

    #region Event Handlers

    private void OnBattleClick(GameObject go)
    {
        // While input is ignored, the click is undone by rechecking the tabs from the stored type,
        // and neither the type nor the description changes; the other three handlers follow the
        // same pattern.
        if (IgnoreInput)
        {
            UpdateCurrentTab();
            return;
        }
        _currentLeaderboard = LeaderboardType.BATTLE_RATING;
        UpdateDescriptionText();
    }

    private void OnMilitaryClick(GameObject go)
    {
        if (IgnoreInput)
        {
            UpdateCurrentTab();
            return;
        }
        _currentLeaderboard = LeaderboardType.MILITARY;
        UpdateDescriptionText();
    }

    private void OnEconomyClick(GameObject go)
    {
        if (IgnoreInput)
        {
            UpdateCurrentTab();
            return;
        }
        _currentLeaderboard = LeaderboardType.ECONOMY;
        UpdateDescriptionText();
    }

    private void OnKillsClick(GameObject go)
    {
        if (IgnoreInput)
        {
            UpdateCurrentTab();
            return;
        }
        _currentLeaderboard = LeaderboardType.KILLS;
        UpdateDescriptionText();
    }
    #endregion

    public void SetTimeRemaining(long millis, bool coolingDown)
    {
        _coolingDown = coolingDown;
        _timeRemaining = millis;
        _timeLabel.text = L10NUtils.LocalizeTime(millis, false);
        // Grey while cooling down, blue otherwise; the description is refreshed because its text
        // depends on the cooldown flag.
        _timeLabel.color = _coolingDown ? Color.gray : Utilities.KOTR_Blue_Color;

        UpdateDescriptionText();
    }

    public UIEventListener GetRealmEventListener()
    {
        return _realmButton;
    }

    public UIEventListener GetGlobalEventListener()
    {
        return _globalButton;
    }

    public UIEventListener GetBattleEventListener()
    {
        return _battleButton;
    }

    public UIEventListener GetMilitaryEventListener()
    {
        return _militaryButton;
    }

    public UIEventListener GetEconomyEventListener()
    {
        return _economyButton;
    }

    public UIEventListener GetKillsEventListener()
    {
        return _killsButton;
    }
}
