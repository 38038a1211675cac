/*
 * Builds the message shown when a commander cannot field a troop type, naming the commander rank
 * that can. SetData expects args[1] as the troop ID and args[2] as the current CommanderData.
 */
using System;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class CantCommandPopup : MonoBehaviour, IPopupWidget
{
	[SerializeField]
	private UILabel _text;
	
	public void SetData( params object[] args)
	{
		int troopId=(int)args[1];
		CommanderData currentCommander=(CommanderData)args[2];
		
		CommanderLevel needdedCommander=null;

		// Takes the first level, in GetCommanderLevels order, whose troop restrictions contain the
		// troop.
		foreach( CommanderLevel thing in currentCommander.GetCommanderLevels()) 
		{
			if (thing.TroopRestrictions.Contains(troopId)) 
			{
				needdedCommander=thing;
				break;
			}
		}
		
		// Each inserted value switches from grey to white and back, so the commander name, troop
		// name, quoted rank and rank number stand out in the grey localised text.
		_text.text=String.Format(Utilities.COLOR_KOTR_Grey+L10NUtils.Localize("cant_field_troops"),
			Utilities.COLOR_End+Utilities.COLOR_White+ L10NUtils.Localize("commander_name_CMD_"+currentCommander.Id)+Utilities.COLOR_End+Utilities.COLOR_KOTR_Grey,
			Utilities.COLOR_End+Utilities.COLOR_White+ L10NUtils.Localize("unit_TRINITY_UNIT_"+troopId).ToUpperDigit() +Utilities.COLOR_End+Utilities.COLOR_KOTR_Grey,
			Utilities.COLOR_End+Utilities.COLOR_White+ '\"'+L10NUtils.Localize("commander_rank_"+needdedCommander.Id).ToUpperDigit() +'\"'+Utilities.COLOR_End+Utilities.COLOR_KOTR_Grey,
			Utilities.COLOR_End+Utilities.COLOR_White+ (needdedCommander.Id).ToString() +Utilities.COLOR_End+Utilities.COLOR_KOTR_Grey);
	}
	
	public bool IsImageGrayScale()
	{
		return false;
	}
	
	public bool ShowCloseButton()
	{
		return true;
	}
	
	public bool ShowImage()
	{
		return false;
	}
	
	public bool ShowGlow() 
	{
		return false;
	}
	
	public string GetTexturePath()
	{
		return String.Empty;
	}
	
	public float GetBgHeight()
	{
		return 0;
	}
}
