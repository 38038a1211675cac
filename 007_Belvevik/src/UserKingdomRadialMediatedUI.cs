/*
 * Drives the radial menu for the local player's own kingdom. SetKingdomInformation fills the menu
 * and, if our kingdom has an alliance, requests its info. AllianceInfoCallback forwards that
 * result to the menu only when the alliance contains the player; otherwise it marks the menu as
 * not in an alliance. AllianceChangedCallback is handed to the menu through SetAll and repeats the
 * lookup from freshly read own-kingdom info.
 */
using System;
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;


public class UserKingdomRadialMediatedUI : RadialMediatedUI
{
	private UserKingdomRadialMenu _userKingdomMenu;
	/// <summary>
	/// Kept so AllianceInfoCallback can pass it to the menu with the alliance info.
	/// </summary>
	private string _userId;

	public override IRadialMenu GetMenu()
	{
		return _userKingdomMenu;
	}
	
	protected override string GetMenuId()
	{
		return "UserKingdomRadialMenu";
	}

	protected override void MenuLoaded(GameObject menuObject)
	{
		_userKingdomMenu = menuObject.GetComponent<UserKingdomRadialMenu>();

		SetMenuVisible(false);
	}
	
	//delegate
	public delegate void AllianceChanged();
	/// <summary>
	/// Reads own kingdom info anew instead of reusing earlier data, so alliance changes made since
	/// the menu was filled are picked up.
	/// </summary>
	private void AllianceChangedCallback()
	{
		KingdomInfo info = new KingdomInfo();
		SettlementService.GetOurKingdomInfo(ref info);
		
		if (!string.IsNullOrEmpty(info.Alliance))
		{
			bool isOwnAlliance = info.Alliance.Equals(KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Alliance);
			AllianceInfoService.Request(info.Alliance, AllianceInfoCallback, isOwnAlliance);
		} 
		else 
		{
			_userKingdomMenu.AllianceInfoCallback(null, null);
		}
	}
	
	private void AllianceInfoCallback(string allainceId, AllianceInfo info)
	{
		//so there should always be an alliance object with the player as a member or pending member
		//because the kingdom info can throw a member of another alliance...which is not really true and would allow that player to join this kingdoms alliance.
		if (info != null && info.ContainsPlayer()) 
		{
			_userKingdomMenu.AllianceInfoCallback(_userId, info);
		} 
		else 
		{
			// An alliance that does not contain the player is treated like no alliance:
			// not-in-alliance state, then null info.
			_userKingdomMenu.SetInAlliance(false);
			_userKingdomMenu.AllianceInfoCallback(null, null);
		}
	}

	public void SetKingdomInformation(string userID,
									  string kingdomName,
									  string killStreakTitle,
									  int power,
									  int watchTowerLevel,
									  bool shielded,
									  int r, int rx, int ry)
	{
		_userId = userID;

		KingdomInfo ourInfo = new KingdomInfo();
		SettlementService.GetOurKingdomInfo(ref ourInfo);

		// Drives both the in-alliance flag given to SetAll and whether an alliance request is made
		// below.
		bool inAlliance = !string.IsNullOrEmpty(ourInfo.Alliance);

		_userKingdomMenu.SetSettlementCrest(userID, kingdomName);
		// AllianceChangedCallback is passed along so the menu can trigger a refresh of its
		// alliance data.
		_userKingdomMenu.SetAll(kingdomName, killStreakTitle, inAlliance, power, watchTowerLevel, shielded, r, rx, ry, AllianceChangedCallback);
		_userKingdomMenu.SetupMenu(string.Empty, string.Empty);

		if (inAlliance) 
		{
			bool isOwnAlliance = ourInfo.Alliance.Equals(KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Alliance);
			AllianceInfoService.Request(ourInfo.Alliance, AllianceInfoCallback, isOwnAlliance);
		} 
		else 
		{
			// With no alliance the menu gets null info directly, without a service request.
			_userKingdomMenu.AllianceInfoCallback(null, null);
		}
	}

	public void SetMenuVisible(bool visible)
	{
		_userKingdomMenu.gameObject.SetActive(visible);
		
		DisablePan(visible);
	}
}
