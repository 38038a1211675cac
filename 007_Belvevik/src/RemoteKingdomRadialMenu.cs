/*
 * Radial menu shown for another player's kingdom on the world map, with segments in the order
 * alliance, attack, scout, so _segments[0], [1] and [2] refer to them. Scout and attack both open
 * AttackPlayerScreen, filled from the values stored on the sibling RemoteKingdomRadialFooter.
 * Closing that screen calls AttackScreenClosed, which unchecks the segment. Handlers on a
 * segment's pressedOn are removed before being added, so repeated setup does not stack duplicates.
 * The state manager is fetched in Start, so the screen-opening paths need Start to have run.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.Info;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;

#pragma warning disable 0219

public class RemoteKingdomRadialMenu : WorldMapRadialMenu
{	
	RemoteKingdomRadialFooter _footer=null;
	IUIStateManager _stateManager;
	GameObject _sendAttackGO;
	
	public string KingdomInfo {get;set;}
	
	AllianceDialogMediatedUI.AllianceDialogType _allianceButtonType;
	AllianceDialogMediatedUI.DialogDismissedCallBack _callback;
	
	string _allianceData = string.Empty;

	AllianceInfo _allianceInfo;

	/// <summary>
	/// Setting this also pushes the new info into an attack screen that is already showing, so the
	/// screen stays current while open.
	/// </summary>
	public AllianceInfo AllianceInfo {
		get {
			return _allianceInfo;
		}
		set {
			_allianceInfo = value;
			UpdateAllianceInfoPlayerAttackScreen();
		}
	}
	
	void UpdateAllianceInfoPlayerAttackScreen () {
		if (_stateManager.IsShowing("AttackPlayerScreen")) {
			_sendAttackGO.GetComponent<AttackPlayerScreen> ().AllianceInfo = AllianceInfo; 
		}
	}

	[SerializeField]
	GameObject _shield;
	[SerializeField]
	GameObject _shieldLabel;

	protected override string[] GetSegmentIds() {
		return new string[]{"ALLIANCE", "ATTACK", "SCOUT"};
	}
	
	protected override string[] GetSegmentSprites() {
		return new string[]{string.Empty, ATTACK_ICON, SCOUT_ICON};
	}
	
	void Start() {
        _stateManager = ClientSingleton.Instance.UIStateManager;
	}

	/// <summary>
	/// Uses the cached _footer, so GetFooter must have been called before this.
	/// </summary>
	public void Shielded(bool shielded) {
		_shield.SetActive(shielded);
		_shieldLabel.SetActive(shielded);
		_footer.SetShielded(shielded);
	}
	
	/// <summary>
	/// Joining a full alliance shows an alert, and dismissing it unchecks the alliance segment.
	/// Otherwise the dialog opens only when both the alliance data and KingdomInfo strings are
	/// non-empty.
	/// </summary>
	void AllianceButtonClick(RadialSegment segment) {
		if(_allianceButtonType == AllianceDialogMediatedUI.AllianceDialogType.Join && AllianceInfo != null && AllianceInfo.IsFull) {
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("alliances_title"), L10NUtils.Localize("alliances_full"),
			                    delegate(Alert.Action action) {
				_segments[0].isChecked = false;
				SetState(RadialState.kAppearedNoSegmentSelected);
			},0);
			return;
		}
		if(!string.IsNullOrEmpty(_allianceData) && !string.IsNullOrEmpty(KingdomInfo))
		{
			GameObject go = _stateManager.InstantiateUI("AllianceDialog", _allianceButtonType, _callback, KingdomInfo, _allianceData);
			_stateManager.ShowUI(go);
		}
	}
	
	public void ResetSelectedState() {
		SetState(RadialState.kAppearedNoSegmentSelected);
	}
	
	protected override void SegmentsLoaded(List<RadialSegment> segments)
	{
		segments[1].pressedOn -= ShowAttackPanel;
		segments[1].pressedOn += ShowAttackPanel;
		
		segments[2].pressedOn -= ShowScoutPanel;
		segments[2].pressedOn += ShowScoutPanel;
	}
	
	public void SetAllianceDialogCallback(AllianceDialogMediatedUI.DialogDismissedCallBack callback)
	{
		_callback = callback;
	}
	
	public void InitAllianceButton()
	{
		_segments[0].isChecked = false;
		_segments[0].pressedOn -= AllianceButtonClick;
		_segments[0].SetSprite(string.Empty);
	}
	
	/// <summary>
	/// Unlike InitAllianceButton, this can keep the click handler subscribed, and it also dismisses
	/// any open popout.
	/// </summary>
	public void ResetAllianceButton(bool disableButton)
	{
		_segments[0].isChecked = false;
		
		if(disableButton)
		{
			_segments[0].pressedOn -= AllianceButtonClick;
		}
		
		_segments[0].SetSprite(string.Empty);
		
		DismissCurrentPopout();
	}
	
	/// <summary>
	/// Unsubscribes first, so at most one handler exists. The Create default has no sprite case, so
	/// the icon stays as it was.
	/// </summary>
	public void SetAllianceButtonActive(bool active, AllianceDialogMediatedUI.AllianceDialogType buttonType = AllianceDialogMediatedUI.AllianceDialogType.Create, string data = "")
	{
		_segments[0].isChecked = false;
		_segments[0].pressedOn -= AllianceButtonClick;
		
		_allianceData = data;
		
		if(active)
		{
			_allianceButtonType = buttonType;
			
			_segments[0].pressedOn += AllianceButtonClick;

			switch(buttonType)
			{
			case AllianceDialogMediatedUI.AllianceDialogType.Decide:
				_segments[0].SetSprite(ALLIANCE_DECIDE_ICON);
				break;
				
			case AllianceDialogMediatedUI.AllianceDialogType.Kick:
				_segments[0].SetSprite("alliance_leave");
				break;
			case AllianceDialogMediatedUI.AllianceDialogType.Join:
				_segments[0].SetSprite(ALLIANCE_JOIN_ICON);
				break;
			}
		}
		else
		{
			_segments[0].SetSprite(string.Empty);
		}
	}
	
	/// <summary>
	/// Clears every possible handler, then attaches exactly one, checked in the priority order
	/// shielded, PvP, level band, distance. For example, a shielded target that is also out of
	/// range gets CannotAttackShielded.
	/// </summary>
	public void SetAttackButtonActive(bool inDistanceRange, bool inLevelBandRange, bool pvpOnTargetAllowed, bool shielded)
	{
		RadialSegment segment = _segments[1];

		Utilities.ChangeSprite(segment._icon, ATTACK_ICON);
		segment.pressedOn -= ShowAttackPanel;
		segment.pressedOn -= NotImplemented;
		segment.pressedOn -= CannotAttackOutOfDistanceRange;
		segment.pressedOn -= CannotAttackShielded;
		segment.pressedOn -= CannotAttackLevelRange;
		segment.pressedOn -= CannotPVPAttack;

		if (inDistanceRange && pvpOnTargetAllowed && inLevelBandRange && !shielded)
		{
			segment.pressedOn += ShowAttackPanel;
		}
		else if (shielded)
		{
			segment.pressedOn += CannotAttackShielded;
		}
		else if (!pvpOnTargetAllowed)
		{
			segment.pressedOn += CannotPVPAttack;
		}
		else if (!inLevelBandRange)
		{
			segment.pressedOn += CannotAttackLevelRange;
		}
		else if (!inDistanceRange)
		{
			segment.pressedOn += CannotAttackOutOfDistanceRange;
		}
	}
	
	/// <summary>
	/// Scouting opens the same attack screen as attacking.
	/// </summary>
	void ShowScoutPanel(RadialSegment segment)
	{
		ShowAttackPanel(segment);
	}
	
	/// <summary>
	/// Blocks attacks with an alert when the viewed realm is closing soon. Otherwise it reads the
	/// target's id, name, level and flags from the footer and opens the attack screen with the
	/// kingdom-attack travel path.
	/// </summary>
	void ShowAttackPanel(RadialSegment segment)
	{
		WorldMapManager wmm = GameObject.Find("MapPanel (WorldMapManager)").GetComponent<WorldMapManager>();
		
		if(wmm.IsViewingRealmClosingSoon())
		{
			Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("cannot_attack"), L10NUtils.Localize("popup_cannot_attack_out_text"), 0);
		}
		else
		{
			RemoteKingdomRadialFooter footer = gameObject.GetComponent<RemoteKingdomRadialFooter>();
            
			string kingdomId      	  = footer.KingdomIdValue;
			string kingdomName    	  = footer.KingdomNameValue;
			int kingdomLevel		  = footer.KingdomLevelValue;
			bool inLevelRange		  = footer.InLevelRange;
			bool pvpOnTargetAllowed   = footer.PvpOnTargetAllowed;
            bool isShielded = footer.IsShielded();

            _sendAttackGO = _stateManager.InstantiateUI("AttackPlayerScreen", wmm, kingdomId, kingdomName, AllianceInfo, kingdomLevel, inLevelRange, pvpOnTargetAllowed, 
				                                        wmm.GetTravelPath(WorldMapManager.AttackTargetType.KingdomAttack), isShielded);
			AttackPlayerScreen attackScreen = _sendAttackGO.GetComponent<AttackPlayerScreen>();
			// _sendAttackGO keeps the screen until AttackScreenClosed clears it;
			// UpdateAllianceInfoPlayerAttackScreen relies on it while the screen shows.
			attackScreen.SecondaryHideCallback = new TweenGroup.AllTweensCompleted(AttackScreenClosed);
            _stateManager.ShowUI(_sendAttackGO);
		}
		
	}
	
	protected override void DismissCurrentPopout()
	{
		SetState(RadialState.kAppearedNoSegmentSelected);
	}

	public RemoteKingdomRadialFooter GetFooter() {
		if (_footer == null) {
			_footer = gameObject.GetComponent<RemoteKingdomRadialFooter>();
		}
		
		return _footer;
	}

	public void ScoutingScreenClosed(MonoBehaviour widget)
	{
		_segments[2].isChecked = false;
		SetState(RadialState.kAppearedNoSegmentSelected);
	}

	public void AttackScreenClosed(MonoBehaviour widget)
	{
		_segments[1].isChecked = false;
		SetState(RadialState.kAppearedNoSegmentSelected);
		_sendAttackGO = null;
	}

	public bool OpenAttackScreenOnAppear { get; set; }

	/// <summary>
	/// One-shot: the flag is cleared after opening the attack screen, so later appearances don't
	/// reopen it.
	/// </summary>
	protected override void Appeared() {
		base.Appeared();
		if (OpenAttackScreenOnAppear) {
			ShowAttackPanel(_segments[1]);
			OpenAttackScreenOnAppear = false;
		}
	}
}
