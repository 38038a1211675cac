/*
 * Builds the three-segment radial menu for a kingdom: an alliance segment, a shield segment and a
 * watchtower segment. It also shows labels for kingdom name and power, watchtower level, alliance
 * and kill streak. SetAll fills the labels and resets the alliance text to "no alliance".
 * AllianceInfoCallback then overwrites that text from the fetched alliance. Each segment opens a
 * dialog or screen through the UI state manager. The matching closed handler unchecks that segment
 * by index and returns the menu to no segment selected.
 */
using System.Collections.Generic;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
using UnityEngine;

public class UserKingdomRadialMenu : WorldMapRadialMenu
{
	[SerializeField]
	private UILabel _kingdomNameLevelLabel;
	[SerializeField]
	private UILabel _watchTowerLevelLabel;
	[SerializeField]
	private UILabel _allianceLabel;
	[SerializeField]
	private GameObject _shield;
	[SerializeField]
	private UILabel _killStreakTitle;
	[SerializeField]
	private GameObject _killStreakGroup;

	private IUIStateManager _stateManager;
	private GameObject _watchTowerGO;
	private GameObject _defensesGO;

	/// <summary>
	/// Called after every alliance dialog closes, whether or not it was confirmed.
	/// </summary>
	private UserKingdomRadialMediatedUI.AllianceChanged _allianceChangedCallback;
	private AllianceInfo _allianceInfo;
	/// <summary>
	/// The user whose kingdom is shown. It is set by AllianceInfoCallback and passed to the
	/// alliance dialog and to the client-side member removal.
	/// </summary>
	private string _userId = string.Empty;
	private bool _inAlliance;

	protected override string[] GetSegmentIds ()
	{
		// Ids and sprites share one order. Index 0 is alliance, 1 is shield and 2 is watchtower,
		// and SegmentsLoaded and the closed handlers rely on these indexes.
		return new string[]{"ALLIANCE", "SHIELD", "WATCHTOWER"};
	}

	protected override string[] GetSegmentSprites ()
	{
		if (_inAlliance) {
			return new string[] {
				"alliance_leave",
				SHIELD_ICON,
				WATCHTOWER_ICON
			};
		} else {		// Not in Alliance
			return new string[] {
				ALLIANCE_CREATE_ICON,
				SHIELD_ICON,
				WATCHTOWER_ICON
			};
		}

	}

	public void SetInAlliance(bool inAlliance) {
		_inAlliance = inAlliance;
		// Only a false value changes the visible sprite. A true value updates just the flag.
		if (!_inAlliance) {
			_segments[0].SetSprite(ALLIANCE_CREATE_ICON);
		}
	}

	public void SetKillStreakTitle(string killStreakTitle) {
		if (string.IsNullOrEmpty(killStreakTitle)) {
			_killStreakGroup.SetActive(false);
		}
		else
		{
			_killStreakTitle.text = killStreakTitle;
			_killStreakGroup.SetActive(true);
		}

	}

	public void SetAll (string kingdomName, string killStreakTitle, bool inAlliance, int power, int watchTowerLevel, bool shielded, int r, int rx, int ry, UserKingdomRadialMediatedUI.AllianceChanged allianceChangedCallback)
	{
		_shield.SetActive (shielded);

		SetKillStreakTitle (killStreakTitle);

		_kingdomNameLevelLabel.text = string.Format(L10NUtils.Localize("kingdom_name_power"), kingdomName, power);
		_watchTowerLevelLabel.text = string.Format(L10NUtils.Localize ("watchtower_power"), watchTowerLevel);

		// The label always starts as grey "no alliance". AllianceInfoCallback replaces it once
		// alliance data arrives.
		_allianceLabel.text = L10NUtils.Localize("chatscreen_sub_no_alliance");
		_allianceLabel.color = Utilities.KOTR_Grey_Color;

		_inAlliance = inAlliance;
		_allianceChangedCallback = allianceChangedCallback;
	}

	public void AllianceInfoCallback (string userId, AllianceInfo info)
	{
		_userId = userId;
		if (info != null ) {
			_allianceInfo = info;
			// A full member gets the leader tag when they created the alliance. A pending member
			// gets the pending tag instead. Both show the member count against MaxMembers.
			if (info.Members.Contains (userId)) {
				string leaderText = userId == info.Creator ? L10NUtils.Localize ("alliances_description_leader") : string.Empty;
				_allianceLabel.text = string.Format (L10NUtils.Localize ("alliances_description"), Utilities.COLOR_Alliance_own, info.Name, leaderText, info.Members.Count, info.MaxMembers );
				_allianceLabel.color = Color.white;
			} else if (info.PendingMembers.Contains (userId)) {
				_allianceLabel.text = string.Format (L10NUtils.Localize ("alliances_description"), Utilities.COLOR_Alliance_own, info.Name, L10NUtils.Localize ("alliances_description_pending"), info.Members.Count, info.MaxMembers);
				_allianceLabel.color = Color.white;
			} else {
				_allianceLabel.text = L10NUtils.Localize("chatscreen_sub_no_alliance");
				_allianceLabel.color = Utilities.KOTR_Grey_Color;
			}
		} else {
			_allianceLabel.text = L10NUtils.Localize("chatscreen_sub_no_alliance");
			_allianceLabel.color = Utilities.KOTR_Grey_Color;
		}
	}

	void Start ()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
	}
	
	protected override void SegmentsLoaded(List<RadialSegment> segments)
	{
		// Removing the handler before adding it keeps exactly one subscription if segments load
		// more than once.
		segments[0].pressedOn -= AllianceButtonClick;
		segments[0].pressedOn += AllianceButtonClick;
		
		segments[1].pressedOn -= ShowDefenses;
		segments[1].pressedOn += ShowDefenses;

		segments[2].pressedOn -= ShowWatchTowerPanel;
		segments[2].pressedOn += ShowWatchTowerPanel;
	}

	private void AllianceButtonCallback (AllianceDialogMediatedUI.AllianceDialogType dialogType, bool confirmed)
	{
		// The segment is unchecked and the external callback runs before the confirmed result is
		// applied.
		AllianceDialogClosed();
		if (_allianceChangedCallback != null) {
			_allianceChangedCallback();
		}

		if (confirmed) {
			switch (dialogType) {
			case AllianceDialogMediatedUI.AllianceDialogType.Create:
				_segments [0].SetSprite ("alliance_leave");
				_inAlliance = true;
				break;
			case AllianceDialogMediatedUI.AllianceDialogType.Leave:
				_segments [0].SetSprite ("alliance_create");
				_inAlliance = false;
				// On leave, the cached alliance drops the user locally, so later reads of it no
				// longer list them.
				this._allianceInfo.RemoveClientSideMember(_userId);
				break;
			}
		}
	}

	private void AllianceButtonClick (RadialSegment segment)	// show Alliance Dialog
	{
		// A user in an alliance gets the Leave dialog and any other user gets Create. The
		// arguments are the dialog type, the callback, the signed-in kingdom's UserId and the
		// displayed user's id.
		var allianceDialog = _stateManager.InstantiateUI("AllianceDialog", new object[]{
			_inAlliance ? AllianceDialogMediatedUI.AllianceDialogType.Leave : AllianceDialogMediatedUI.AllianceDialogType.Create,
			new AllianceDialogMediatedUI.DialogDismissedCallBack(AllianceButtonCallback),
			KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().UserId,
			_userId
		});
		
		_stateManager.ShowUI(allianceDialog);
	}

	private void ShowDefenses(RadialSegment segment)
	{
		if (KotrContext.Instance.ServerContext.Api.Services.GetService<CommanderService>().IsRosterEmpty())
		{
			// With an empty roster no screen opens. The closed handler is called directly with
			// null to uncheck the segment and reset the menu state.
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("error_empty_roster_title"), L10NUtils.Localize("error_empty_roster_body_defense"), 0);
			DefensesScreenClosed(null);
			return;
		}
		_defensesGO = _stateManager.InstantiateUI("DefensesScreen");

		DefensesPlayerScreen ds = _defensesGO.GetComponent<DefensesPlayerScreen>();
		ds.SecondaryHideCallback = DefensesScreenClosed;

		_stateManager.ShowUI(_defensesGO);
	}

	private void ShowWatchTowerPanel(RadialSegment segment)
	{
		WatchTowerManager wtManager = GameObject.FindGameObjectWithTag("WatchTower").GetComponent<WatchTowerManager>();
		if (wtManager != null)
		{
			// The next-upgrade circle stays on while the panel is open. WatchTowerScreenClosed
			// turns it off again.
			wtManager.ShowNextUpgradeCircle(true);
			_watchTowerGO = _stateManager.InstantiateUI("WatchTowerScreen");
			
			var wtScreen = _watchTowerGO.GetComponent<WatchTowerScreen>();
			wtScreen.SecondaryHideCallback = WatchTowerScreenClosed;
			
			_stateManager.ShowUI(_watchTowerGO);
		}
	}

	protected override void Dismissed ()
	{
		base.Dismissed ();
		// Open screens are hidden only when a popout is current, and their references are then
		// cleared.
		if (_currentPopout != null)
		{
			if (_watchTowerGO != null)
			{
				_stateManager.HideUI(_watchTowerGO);
				_watchTowerGO = null;
			}
			if (_defensesGO != null)
			{
				_stateManager.HideUI(_defensesGO);
				_defensesGO = null;
			}
		}
	}

	/// <summary>
	/// Hides the screens but keeps the references. The closed handlers clear them.
	/// </summary>
	protected override void DismissCurrentPopout()
	{
		if (_watchTowerGO != null)
		{
			_stateManager.HideUI(_watchTowerGO);
		}
		if (_defensesGO != null)
		{
			_stateManager.HideUI(_defensesGO);
		}
		
		SetState(RadialState.kAppearedNoSegmentSelected);
	}
		
	
	public override IRadialFooter GetFooter()
	{
		// This menu has no footer.
		return null;
	}
	
	private void AllianceDialogClosed()
	{
		_segments[0].isChecked = false;
		SetState(RadialState.kAppearedNoSegmentSelected);
	}
	
	private void DefensesScreenClosed(MonoBehaviour widget)
	{
		_segments[1].isChecked = false;
		SetState(RadialState.kAppearedNoSegmentSelected);
		_defensesGO = null;
	}

	private void WatchTowerScreenClosed(MonoBehaviour widget)
	{
		_segments[2].isChecked = false;
		SetState(RadialState.kAppearedNoSegmentSelected);
		_watchTowerGO = null;
		
		WatchTowerManager wtManager = GameObject.FindGameObjectWithTag("WatchTower").GetComponent<WatchTowerManager>();
		if (wtManager != null)
		{
			wtManager.ShowNextUpgradeCircle(false);
		}
	}

}
