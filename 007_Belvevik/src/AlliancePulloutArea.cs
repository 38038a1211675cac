using Belvevik.Kotr.Services;
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Info;
using Belvevik.Lumberjack;

/// <summary>
/// Class: Alliance Pullout Area
/// 
/// This handles the Alliance button area in the hud.
/// </summary>
public class AlliancePulloutArea : MediatedUi 
{
    #region Inspector Data

    /// <summary>
    /// The create alliance button
    /// </summary>
    [SerializeField] private UIEventListener _createAllianceButton;

    /// <summary>
    /// The leave alliance button
    /// </summary>
    [SerializeField] private UIEventListener _leaveAllianceButton;

    /// <summary>
    /// The view alliances button
    /// </summary>
    [SerializeField] private UIEventListener _viewAlliancesButton;

    /// <summary>
    /// The view alliance button
    /// </summary>
    [SerializeField] private UIEventListener _viewAllianceButton;

    /// <summary>
    /// Show the name of the alliance
    /// </summary>
    [SerializeField] private UILabel _allianceName;

    /// <summary>
    /// Active only when the player can join alliances but has no alliance id.
    /// </summary>
    [SerializeField] private GameObject _noAllianceHolder;

    /// <summary>
    /// Active only when CanJoinAlliances is false. The common holder is hidden in that state.
    /// </summary>
    [SerializeField] private GameObject _tooLowLevelHolder;

    /// <summary>
    /// What holds all needed UI parts if the user is in an alliance.
    /// </summary>
    [SerializeField] private GameObject _inAllianceHolder;

    /// <summary>
    /// All elements that are common across the two states.
    /// </summary>
    [SerializeField] private GameObject _commonAllianceHolder;

    #endregion

	#region Private Variables
	/// <summary>
	/// The state of the alliance pullout
	/// </summary>
    private enum State
    {
        TooLowLevel,
        NoAlliance,
        InAlliance
    }

	/// <summary>
	/// Our UI State Manager
	/// </summary>
	IUIStateManager _stateManager;

	/// <summary>
	/// Our current State
	/// </summary>
    private State state = State.NoAlliance;
	#endregion

	#region Unity Funcs
	/// <summary>
	/// This runs every time the panel is enabled, so the state follows alliance changes made while
	/// it was hidden. On the first enable it runs before Start.
	/// </summary>
	void OnEnable()
	{
		CheckState();
	}

    private void CheckState()
    {

        // The level check comes first: a player who cannot join is shown as too low level even if
        // an alliance id is set.
        if (!SettlementService.CanJoinAlliances())
        {
            state = State.TooLowLevel;
        }
        else if (string.IsNullOrEmpty(SettlementService.GetOurAllianceId()))
        {
            // A null or empty alliance id counts as no alliance.
            state = State.NoAlliance;
        }
        else
        {
            state = State.InAlliance;
        }

        //Activate and deactivate the appropriate state elements.
        _commonAllianceHolder.SetActive(state != State.TooLowLevel);
        _tooLowLevelHolder.SetActive(state == State.TooLowLevel);
        _noAllianceHolder.SetActive(state == State.NoAlliance);
        _inAllianceHolder.SetActive(state == State.InAlliance);

        switch (state)
        {
            case State.TooLowLevel:
                break;
            case State.NoAlliance:
                break;
            case State.InAlliance:
                // Clears the previous name so a stale one is not shown while the request is
                // pending. AllianceInfoCallback fills it in.
                _allianceName.text = string.Empty;
                AllianceInfoService.Request(SettlementService.GetOurAllianceId(), AllianceInfoCallback, false);
                break;
        }
    }

    void Start()
	{
		//grab a reference to our UiStateManager
		_stateManager = ClientSingleton.Instance.UIStateManager;
		
        // Removing before adding keeps each button at exactly one handler.
        _createAllianceButton.onClick           -= CreateAlliance;
        _createAllianceButton.onClick           += CreateAlliance;
        _leaveAllianceButton.onClick            -= LeaveAlliance;
        _leaveAllianceButton.onClick            += LeaveAlliance;
        _viewAlliancesButton.onClick            -= ShowAlliances;
        _viewAlliancesButton.onClick            += ShowAlliances;
        _viewAllianceButton.onClick             -= ViewAlliance;
        _viewAllianceButton.onClick             += ViewAlliance;

        // CheckState repeats here after OnEnable has already run it once.
        CheckState();
	}
	#endregion

	#region Info Callbacks

    /// <summary>
    /// Sets the name cleared in CheckState once the alliance info arrives.
    /// </summary>
    private void AllianceInfoCallback(string userId, AllianceInfo info)
    {
        _allianceName.text = info.Name;
    }
	#endregion

	#region Button Callbacks

    private void AllianceButtonCallback(AllianceDialogMediatedUI.AllianceDialogType action, bool confirmed)
    {
        // Only a confirmed dialog can change membership, so a dismissed one leaves the panel as it
        // is.
        if (confirmed)
        {
            CheckState();
        }
    }

	/// <summary>
	/// Create and Leave open the same AllianceDialog and differ only in the dialog type. The
	/// argument order is type, callback, user id, alliance id.
	/// </summary>
	private void CreateAlliance(GameObject go)
	{
        //Launch create alliance ui
        GameObject createDialog = _stateManager.InstantiateUI(
                            "AllianceDialog",
                             new object[] {
                    AllianceDialogMediatedUI.AllianceDialogType.Create, 
                    new AllianceDialogMediatedUI.DialogDismissedCallBack(AllianceButtonCallback),
                    SettlementService.GetUserId(),
                    SettlementService.GetOurAllianceId()
                });
        _stateManager.ShowUI(createDialog);
	}
	
	private void LeaveAlliance(GameObject go)
	{
        //Launch leave alliance ui
        GameObject leaveDialog = _stateManager.InstantiateUI(
                            "AllianceDialog", 
                            new object[] { 
                    AllianceDialogMediatedUI.AllianceDialogType.Leave, 
                    new AllianceDialogMediatedUI.DialogDismissedCallBack(AllianceButtonCallback),
                    SettlementService.GetUserId(),
                    SettlementService.GetOurAllianceId()
                });
        _stateManager.ShowUI(leaveDialog);
	}

    private void ShowAlliances(GameObject go)
    {
        //Launch show alliances
        GameObject leaderboardScreen = _stateManager.InstantiateUI(
            "LeaderboardsScreen",
             new object[] { new LeaderboardsScreen.LeaderboardsScreenArgs() { mode = LeaderboardsScreen.CurrentViewMode.ALLIANCES } });
        _stateManager.ShowUI(leaderboardScreen);
    }

    /// <summary>
    /// Unlike ShowAlliances, this opens the members view of our own alliance id.
    /// </summary>
    private void ViewAlliance(GameObject go)
    {
        //Launch view alliance
        GameObject leaderboardScreen = _stateManager.InstantiateUI(
            "LeaderboardsScreen",
             new object[] { new LeaderboardsScreen.LeaderboardsScreenArgs() { mode = LeaderboardsScreen.CurrentViewMode.ALLIANCEMEMBERS,
                 allianceId = SettlementService.GetOurAllianceId()} });
        _stateManager.ShowUI(leaderboardScreen);
    }

	#endregion
}
