/*
 * Fills a commander popup in one of two modes, chosen by argument count. With more than two
 * arguments it shows an unlock notice whose title and subtitle depend on the commander's available
 * platform. Otherwise it shows the commander's rank, name, motto, description, army points, slots
 * and troop attack bonuses. args[1] is read as the CommanderData in both modes. SetData also
 * records the full-size image path and the unlocked state, which GetTexturePath and
 * IsImageGrayScale report afterwards.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class CommanderInfoPopup : MonoBehaviour, IPopupWidget
{
	[SerializeField]
	private GameObject _infoHolder=null;
	[SerializeField]
	private UILabel _commanderRank=null;
	
	[SerializeField]
	private UILabel _commanderName=null;
	
	[SerializeField]
	private UILabel _commanderMotto=null;
	
	[SerializeField]
	private UILabel _commanderText=null;
	
	[SerializeField]
	private UILabel _commanderLevel=null;
	
	[SerializeField]
	private List<UILabel> _modifierLabelList=null;
	
	[SerializeField]
	private List<UILabel> _modifierValueList=null;
	
	[SerializeField]
	private GameObject _lockImage=null;
	
	[SerializeField]
	private GameObject _badgeImage=null;
	
	[SerializeField]
	private UILabel _armyPoints=null;
	
	[SerializeField]
	private UILabel _slots=null;
	
	[SerializeField]
	private GameObject _unlockedHolder=null;
	
	[SerializeField]
	private UILabel _unlockedCommanderName=null;
	
	[SerializeField]
	private UILabel _unlockedTitle=null;
	
	[SerializeField]
	private UILabel _unlockedSubTitle=null;

	[SerializeField]
	private UIEventListener _unlockedButton=null;
	
	/// <summary>
	/// True in unlock-notice mode and otherwise the inverse of IsLocked; it drives the lock and
	/// badge images, the bonus colours and grayscale.
	/// </summary>
	private bool _commanderUnlocked;
	
    private string _imagePath;
    
	/// <summary>
	/// Short unit name key, e.g. id 5 gives "unit_TRINITY_UNIT_short_5".
	/// </summary>
	private string GetUnitName(int id)
	{
		return L10NUtils.Localize("unit_TRINITY_UNIT_short_" + id);
	}
	
	private void OnViewRoster( GameObject go)
	{
		// Closes this popup first, then opens the commanders screen in roster mode.
		ClientSingleton.Instance.UIStateManager.HideUI(transform.parent.gameObject);
		
		CommanderScreenArgs _commanderScreenArgs;
		_commanderScreenArgs = new CommanderScreenArgs();
		_commanderScreenArgs.mode=CommandersScreen.ScreenMode.ROSTER;
		GameObject uiObject = ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen", new object[] {_commanderScreenArgs} );
		ClientSingleton.Instance.UIStateManager.ShowUI(uiObject);
	}
	
	private void Start()
	{
		// Removing the handler before adding it keeps a single subscription.
		_unlockedButton.onClick-=OnViewRoster;
		_unlockedButton.onClick+=OnViewRoster;
	}
	
	public void SetData( params object[] args )
	{
		CommanderData commander=(CommanderData)args[1];
		// Any third argument switches to the unlock notice; its value is not read.
		if ( args.Length >2 )
		{
			_unlockedHolder.SetActive(true);
			_infoHolder.SetActive(false);
			
			_commanderUnlocked=true;
			_imagePath="commanderImages/commander_fullsize_" + commander.Id;	
			
			_unlockedCommanderName.text=L10NUtils.Localize("commander_name_CMD_" + commander.Id);
			
			// A platform other than the four listed leaves both titles unchanged.
			if ( commander.Spec.AvailablePlatform == CommanderSpec.Platform.ANDROID) 
			{
				_unlockedTitle.text= L10NUtils.Localize("commander_unlock_android");
				_unlockedSubTitle.text= L10NUtils.Localize("commander_unlock_android_text");
			} 
			else if(	commander.Spec.AvailablePlatform == CommanderSpec.Platform.IOS ) 
			{
				_unlockedTitle.text= L10NUtils.Localize("commander_unlock_ios");
				_unlockedSubTitle.text= L10NUtils.Localize("commander_unlock_ios_text");
			}
			else if(	commander.Spec.AvailablePlatform == CommanderSpec.Platform.BROWSER ) 
			{
				_unlockedTitle.text= L10NUtils.Localize("commander_unlock_web");
				_unlockedSubTitle.text= L10NUtils.Localize("commander_unlock_web_text");
			}
			else if(	commander.Spec.AvailablePlatform == CommanderSpec.Platform.MICROSOFT ) 
			{
				_unlockedTitle.text= L10NUtils.Localize("commander_unlock_windows");
				_unlockedSubTitle.text= L10NUtils.Localize("commander_unlock_windows_text");
			}
		} 
		else 
		{
			_unlockedHolder.SetActive(false);
			_infoHolder.SetActive(true);
			_commanderUnlocked= !commander.IsLocked;
			_imagePath="commanderImages/commander_fullsize_" + commander.Id;
			
			// Greys every label, including inactive ones, then turns the main values white.
			foreach(UILabel	text in gameObject.GetComponentsInChildren<UILabel>(true))
			{
				text.color=Utilities.KOTR_Grey_Color;
			}
			
			_commanderName.color=Color.white;
			_commanderText.color=Color.white;
			_armyPoints.color=Color.white;
			_slots.color=Color.white;
			
			_commanderLevel.color=Color.white;
			
			_lockImage.SetActive(!_commanderUnlocked);
			_badgeImage.SetActive(_commanderUnlocked);
			
			_commanderLevel.text=L10NUtils.LocalizeNumber(commander.Level.Id);
			
			_commanderRank.text=L10NUtils.Localize("commander_rank_"+commander.Level.Id);
			
			_commanderName.text=L10NUtils.Localize("commander_name_CMD_" + commander.Id);
			
			_commanderText.text=L10NUtils.Localize("commander_desc_CMD_" + commander.Id);
			
			_commanderMotto.text=L10NUtils.Localize("commander_motto_CMD_" + commander.Id);
			
			_armyPoints.text=L10NUtils.LocalizeNumber(commander.Level.ArmyPoints);
			
			// The slot count is shown against a fixed maximum of 8.
			_slots.text=commander.Level.Slots+" / 8";
			
			// One row per label slot, and _modifierValueList needs at least as many entries; rows
			// beyond the commander's bonus list are blanked, and bonuses beyond the label count
			// are not shown.
			for ( int i=0;i < _modifierLabelList.Count ;i++) 
			{
				if ( i<commander.Spec.TroopAttackBonuses.Count) 
				{
					_modifierLabelList[i].text= GetUnitName( commander.Spec.TroopAttackBonuses[i].UnitId);

					float val=commander.Spec.TroopAttackBonuses[i].Multiplier;
					
					// A multiplier of 0.15 shows "+15%" and -0.1 shows "-10%"; the int cast
					// truncates toward zero, and 0 shows "0%" with no sign.
					_modifierValueList[i].text=(val>0 ? "+":string.Empty)+(int)(val*100) +"%";
					
					if ( _commanderUnlocked) 
					{
						// For unlocked commanders, positive bonuses are green and all others red;
						// for locked commanders every bonus is grey.
						_modifierValueList[i].color=(val>0) ? Utilities.KOTR_Green_Color : Utilities.KOTR_Red_Color;
					} 
					else 
					{
						_modifierValueList[i].color=Utilities.KOTR_Grey_Color;
					}

				} 
				else 
				{
					_modifierLabelList[i].text=string.Empty;
					_modifierValueList[i].text=string.Empty;
				}
			}	
		}
	}

	/// <summary>
	/// Locked commanders are drawn in grayscale; unlock-notice mode counts as unlocked.
	/// </summary>
	public bool IsImageGrayScale()
	{
		return !_commanderUnlocked;
	}

	public bool ShowCloseButton()
	{
		return true;
	}

	public bool ShowImage()
	{
		return true;
	}

	public bool ShowGlow()
	{
		return true;
	}

	public string GetTexturePath()
	{
		return _imagePath;
	}

	public float GetBgHeight()
	{
		return 0;
	}
}
