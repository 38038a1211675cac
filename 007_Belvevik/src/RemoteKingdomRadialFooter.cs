/*
 * Shows the name, level, kill-streak title, range warning and alliance line for a remote kingdom
 * in the radial menu footer. It also keeps the id, name, level, level-range and PvP values so
 * RemoteKingdomRadialMenu can read them back when it opens the attack screen. SetAll fills most of
 * this in one call, while shielding and alliance are set separately.
 */
using UnityEngine;
using System;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model.Info;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility.Locale;

#pragma warning disable 0219

public class RemoteKingdomRadialFooter : MonoBehaviour
{
	public UILabel _kingdomName;
	public UILabel _warningLabel;
	public UILabel _allianceLabel;
	public UILabel _killStreakTitle;

	public UISprite _backgroundSprite;
	
	public GameObject _killStreakGroup;
	
	private string _kingdomNameValue;
	private int _kingdomLevelValue;
	private bool _inLevelRangeValue;
	private bool _pvpOnTargetAllowed;
	private bool _shielded;

	public string KingdomIdValue { get; private set; }
	
	public string KingdomNameValue {
		get {
			return _kingdomNameValue;
		}
	}
	
	public int KingdomLevelValue {
		get {
			return _kingdomLevelValue;
		}
	}
	
	public bool InLevelRange {
		get {
			return _inLevelRangeValue;
		}
	}
	
	public bool PvpOnTargetAllowed {
		get {
			return _pvpOnTargetAllowed;
		}
	}
	
	/// <summary>
	/// Members get the alliance name, member count, and a leader tag when they are its creator;
	/// pending applicants get the pending tag instead. A null alliance, an empty user id or a
	/// non-member falls back to the grey no-alliance text. The colour code depends on whether the
	/// alliance contains the local player.
	/// </summary>
	public void SetAlliance(string userID, AllianceInfo info) {
		if (info == null || string.IsNullOrEmpty(userID)) {
			_allianceLabel.text = L10NUtils.Localize("chatscreen_sub_no_alliance");
			_allianceLabel.color = Utilities.KOTR_Grey_Color;
		} else if (info.Members.Contains(userID)) {
			string leader = userID == info.Creator ? L10NUtils.Localize("alliances_description_leader") : string.Empty;
			_allianceLabel.text = string.Format(L10NUtils.Localize("alliances_description"), 
			                                   info.ContainsPlayer() ? Utilities.COLOR_Alliance_own : Utilities.COLOR_Alliance_other, 
			                                   info.Name, leader, info.Members.Count, info.MaxMembers);
			_allianceLabel.color = Color.white;
		} else if (info.PendingMembers.Contains(userID)) {
			_allianceLabel.text = string.Format(L10NUtils.Localize("alliances_description"), 
			                                   info.ContainsPlayer() ? Utilities.COLOR_Alliance_own : Utilities.COLOR_Alliance_other, 
			                                   info.Name, L10NUtils.Localize("alliances_description_pending"), info.Members.Count, info.MaxMembers);
			_allianceLabel.color = Color.white;
		} else {
			_allianceLabel.text = L10NUtils.Localize("chatscreen_sub_no_alliance");
			_allianceLabel.color = Utilities.KOTR_Grey_Color;
		}
	}
	
	/// <summary>
	/// SetPower must run before SetName, since SetName formats the stored level into the label. For
	/// example, SetPower(12) then SetName("Aster") shows level 12, while the reverse order would
	/// show the previous level. Shielding is not set here.
	/// </summary>
	public void SetAll(string kingdomId, string kingdomName, string killStreakTitle, int power, float distance, bool inDistanceRange, bool inLevelRange, bool pvpOnTargetAllowed, int r, int rx, int ry)
	{
		KingdomIdValue = kingdomId;

		SetPower(power);
		SetName(kingdomName);
		SetKillStreakTitle(killStreakTitle);
		SetInDistanceRange(inDistanceRange);
		_inLevelRangeValue = inLevelRange;
		_pvpOnTargetAllowed = pvpOnTargetAllowed;
	}
	
	/// <summary>
	/// A null or empty title hides the whole kill-streak group rather than showing a blank label.
	/// </summary>
	public void SetKillStreakTitle(string killStreakTitle)
	{
		if (string.IsNullOrEmpty(killStreakTitle))
		{
			_killStreakGroup.SetActive(false);
		}
		else
		{
			_killStreakTitle.text = killStreakTitle;
			_killStreakGroup.SetActive(true);
		}
	}
	
	public void SetName(string kingdomName)
	{
		_kingdomNameValue = kingdomName;
		_kingdomName.text = string.Format(L10NUtils.Localize("kingdom_name_power"), kingdomName, _kingdomLevelValue);
	}
	
	public void SetPower(int power)
	{
		_kingdomLevelValue = power;
	}
	
	public void SetInDistanceRange(bool inDistanceRange)
	{
		if (inDistanceRange)
		{
			_warningLabel.gameObject.SetActive(false);
		}
		else
		{
			_warningLabel.gameObject.SetActive(true);
			_warningLabel.text = L10NUtils.Localize("map_distance_out_of_range");
		}
	}
	
	public bool IsShielded() {
		return _shielded;
	}
	
	/// <summary>
	/// Besides storing the flag, this makes the background 130 high when shielded and 100
	/// otherwise.
	/// </summary>
	public void SetShielded(bool shielded)
	{
		_shielded = shielded;
		_backgroundSprite.height = shielded ? 130 : 100;
	}
		
	public void SetInLevelRange(bool inLevelRange)
	{
		_inLevelRangeValue = inLevelRange;
	}

	public void SetPvpOnTargetAllowed(bool pvpOnTargetAllowed)
	{
		_pvpOnTargetAllowed = pvpOnTargetAllowed;
	}
}
