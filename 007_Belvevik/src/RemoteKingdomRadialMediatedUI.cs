/*
 * Drives the radial menu shown for another player's kingdom. SetKingdomInformation fills the
 * crest, attack button and footer, then requests that kingdom's info. KingdomInfoCallback chains
 * into an alliance info request, and AllianceInfoCallback chooses which alliance action the button
 * offers. The kingdom, alliance and own-kingdom info from those callbacks stay in fields, so
 * AllianceDialogCallback can edit them client-side after a dialog is confirmed or cancelled.
 */
using System;
using UnityEngine;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;

public class RemoteKingdomRadialMediatedUI : RadialMediatedUI
{
	/// <summary>
	/// Assigned only in MenuLoaded; every other method dereferences it, so MenuLoaded has to run
	/// first.
	/// </summary>
	private RemoteKingdomRadialMenu _remoteKingdomMenu;
	/// <summary>
	/// Id of the kingdom currently shown. It is set on each SetKingdomInformation and used in the
	/// membership tests and as the Decide and Kick target.
	/// </summary>
	private string _userID;
	
	//held for footer alliance name changes
	private KingdomInfo _kingdomInfo;
	private AllianceInfo _allianceInfo;
	/// <summary>
	/// Rebuilt on every AllianceInfoCallback; a confirmed Join writes the viewed alliance into it.
	/// </summary>
	private KingdomInfo _ownKingdomInfo;
	
	public override IRadialMenu GetMenu()
	{
		return _remoteKingdomMenu;
	}

	protected override string GetMenuId()
	{
		return "RemoteKingdomRadialMenu";
	}

	protected override void MenuLoaded(GameObject menuObject)
	{
		_remoteKingdomMenu = menuObject.GetComponent<RemoteKingdomRadialMenu>();

		// The menu starts empty, hidden and with the alliance button off until
		// AllianceInfoCallback decides.
		_remoteKingdomMenu.SetupMenu(string.Empty, string.Empty);

		SetMenuVisible(false);

		_remoteKingdomMenu.SetAllianceButtonActive(false, AllianceDialogMediatedUI.AllianceDialogType.Create, string.Empty);	
	}
	
	private void AllianceInfoCallback(string allianceId, AllianceInfo info)
	{
		_allianceInfo = info;
		

		// A new object is filled by ref on each call, so the own-alliance test below sees current
		// data.
		_ownKingdomInfo = new KingdomInfo();
		SettlementService.GetOurKingdomInfo(ref _ownKingdomInfo);

		_remoteKingdomMenu.GetFooter().SetAlliance(_userID, info);
		_remoteKingdomMenu.AllianceInfo = info;
		
		// The first matching branch wins. A null info, sent by KingdomInfoCallback when the
		// kingdom has no alliance, always turns the button off.
		if (_allianceInfo == null) 
		{	
			//No Alliance
			_remoteKingdomMenu.SetAllianceButtonActive(false, AllianceDialogMediatedUI.AllianceDialogType.Create, string.Empty);
		}
		else if (_allianceInfo.PendingMembers.Contains(_userID) && _allianceInfo.Members.Contains(KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().UserId))
		{
			//Pending invite
			_remoteKingdomMenu.SetAllianceButtonActive(true, AllianceDialogMediatedUI.AllianceDialogType.Decide, _userID);
		}
		else if (_allianceInfo.Members.Contains(_userID) && string.IsNullOrEmpty(_ownKingdomInfo.Alliance) && ! string.IsNullOrEmpty(allianceId))
		{
			//In alliance, not in meca alliance
			_remoteKingdomMenu.SetAllianceButtonActive(true, AllianceDialogMediatedUI.AllianceDialogType.Join, allianceId);
		}
		else if (_allianceInfo.Members.Count > 0 && _allianceInfo.Members[0] == KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().UserId && _allianceInfo.Members.Contains(_userID))
		{
			//Leader in the same alliance can kick member
			_remoteKingdomMenu.SetAllianceButtonActive(true, AllianceDialogMediatedUI.AllianceDialogType.Kick, _userID);
		} 
		else 
		{
			//off button
			_remoteKingdomMenu.SetAllianceButtonActive(false, AllianceDialogMediatedUI.AllianceDialogType.Create, string.Empty);
		}
	}
	
	private void KingdomInfoCallback(string userId, KingdomInfo info)
	{
		_kingdomInfo = info;

		_remoteKingdomMenu.KingdomInfo = userId;

		// With no alliance, AllianceInfoCallback is called directly with nulls, so the footer and
		// button are still reset.
		if (!string.IsNullOrEmpty(info.Alliance))
		{
			bool isOwnAlliance = info.Alliance.Equals(KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Alliance);
			AllianceInfoService.Request(info.Alliance, AllianceInfoCallback, isOwnAlliance);
		} 
		else
		{
			AllianceInfoCallback(null, null);
		}
	} 

	private void AllianceDialogCallback(AllianceDialogMediatedUI.AllianceDialogType action, bool confirmed)
	{
		// A confirmed dialog resets the button before the per-action handling.
		if (confirmed)
		{
			_remoteKingdomMenu.ResetAllianceButton(confirmed);
		}
		
		switch (action)
		{
			case AllianceDialogMediatedUI.AllianceDialogType.Kick:
				
				if (confirmed) 
				{
					//set old object
					_kingdomInfo.SetClientSideAlliance(null);
					
					_allianceInfo.RemoveClientSideMember(_userID);
					_remoteKingdomMenu.ResetAllianceButton(true);
				} 
				else
				{
					// On cancel the same action is re-armed and the selection cleared, so the
					// player can choose again.
					_remoteKingdomMenu.SetAllianceButtonActive(true, AllianceDialogMediatedUI.AllianceDialogType.Kick, _userID);
					_remoteKingdomMenu.ResetSelectedState();
				}
				break;
			case AllianceDialogMediatedUI.AllianceDialogType.Join:
				
				if (confirmed) 
				{
					//fake out alliance name in ranks panel for player
					_ownKingdomInfo.SetClientSideAlliance(_kingdomInfo.Alliance);
					// The local player is added to the cached alliance of the viewed kingdom.
					_allianceInfo.AddClientSideMember(true, KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().UserId);
				} 
				else 
				{
					_remoteKingdomMenu.SetAllianceButtonActive(true, AllianceDialogMediatedUI.AllianceDialogType.Join, _kingdomInfo.Alliance);
					_remoteKingdomMenu.ResetSelectedState();
				}
				break;
			case AllianceDialogMediatedUI.AllianceDialogType.Decide:
			
				if (confirmed)
				{
					//add user to fake list
					_allianceInfo.AddClientSideMember(false, _userID);
					_remoteKingdomMenu.ResetAllianceButton(true);
				}
				else
				{
					//set old object
					_kingdomInfo.SetClientSideAlliance(null);
					
					_allianceInfo.RemoveClientSideMember(_userID);
					_remoteKingdomMenu.ResetAllianceButton(true);
				}
				break;
		}
	}
	
	public void SetKingdomInformation(string kingdomId,
									  string kingdomName,
									  string killStreakTitle,
									  int power,
									  float distance,
									  bool inDistanceRange,
									  bool inLevelRange,
									  bool pvpOnTargetAllowed,
									  bool shielded,
									  int r, int rx, int ry)
	{	
		// The footer alliance is cleared so the previous kingdom's alliance is not shown before
		// AllianceInfoCallback supplies this one.
		_remoteKingdomMenu.GetFooter().SetAlliance(null, null);
		_remoteKingdomMenu.InitAllianceButton();

		// Must be set before the request, because both callbacks read _userID.
		_userID = kingdomId;
		
		KingdomInfoService.Request(_userID, KingdomInfoCallback, false);
		
		_remoteKingdomMenu.SetAllianceDialogCallback(AllianceDialogCallback);
		_remoteKingdomMenu.SetSettlementCrest(kingdomId, kingdomName);
		
		_remoteKingdomMenu.SetAttackButtonActive(inDistanceRange, inLevelRange, pvpOnTargetAllowed, shielded);
		_remoteKingdomMenu.Shielded(shielded);
		_remoteKingdomMenu.GetFooter().SetAll(kingdomId, kingdomName, killStreakTitle, power, distance, inDistanceRange, inLevelRange, pvpOnTargetAllowed, r, rx,ry);
	}

	public void SetMenuVisible(bool visible)
	{
		_remoteKingdomMenu.gameObject.SetActive(visible);
		
		
		// The visibility flag is passed straight to DisablePan.
		DisablePan(visible);
	}
}
