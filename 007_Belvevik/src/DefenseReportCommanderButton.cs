/*
 * A commander slot for one district in the defence report: it shows the district's resource icon,
 * the commander thumbnail or a blank, a status overlay and the experience gained. SetCommanderData
 * fills the slot and turns touch input on or off. Hover and press only tint the thumbnail and
 * glow. A click opens the commanders screen on that commander, and only works when one is
 * assigned.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.StateManager.API;
using System;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Shared.Utility;

public class DefenseReportCommanderButton : MonoBehaviour 
{
	private static readonly string KEEP_ICON = "icon-roster_resource-silver";
	private static readonly string FOOD_ICON = "icon-roster_resource-food";
	private static readonly string STONE_ICON = "icon-roster_resource-stone";
	private static readonly string ORE_ICON = "icon-roster_resource-ore";
	private static readonly string TIMBER_ICON = "icon-roster_resource-timber";
	
	private static readonly string NO_CMDR_SPRITE = "commander_blank";
	/// <summary>
	/// Formatted with the commander id; for example, Id 12 gives "hud_commander_thumb_12".
	/// </summary>
	private static readonly string CMDR_SPRITE = "hud_commander_thumb_{0}";
	
	private static readonly string EXP_LOC_KEY = "login_report_exp_gained";
	
	[SerializeField]
	private UIEventListener _touchListener;
	
	[SerializeField]
	private BoxCollider _touchCollider;
	
	[SerializeField]
	private UISprite _commanderSprite;
	[SerializeField]
	private UISprite _colourOverlay;
	
	[SerializeField]
	private UILabel _expLabel;
	
	[SerializeField]
	private UISprite _resourceIcon;
	
	[SerializeField]
	private UISprite _selectedGlowSprite;
	
	[SerializeField]
	private Color _normal;
	[SerializeField]
	private Color _hover;
	[SerializeField]
	private Color _pressed;
	
	private IUIStateManager _stateManager;
	private CommanderData _commanderData;

	public UIEventListener EventListener
	{
		get
		{
			return _touchListener;
		}
	}

	/// <summary>
	/// The sprite names used below are looked up in this atlas, so it is set before data arrives.
	/// </summary>
	public UIAtlas CommanderHudAtlas
	{
		get
		{
			return _commanderSprite.atlas;
		}
		
		set
		{
			_commanderSprite.atlas = value;
		}
	}
	
	private void Awake()
	{
		_stateManager = ClientSingleton.Instance.UIStateManager;
	
		_touchListener.onHover -= OnCommanderHover;
		_touchListener.onHover += OnCommanderHover;
		_touchListener.onPress -= OnCommanderPress;
		_touchListener.onPress += OnCommanderPress;
		_touchListener.onClick -= OnCommanderClick;
		_touchListener.onClick += OnCommanderClick;
		
		_selectedGlowSprite.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// The glow is shown or hidden to match the hover state, and its alpha restarts at 0 and fades
	/// to 1 over 0.05 seconds. The thumbnail tints to the hover colour, and back to normal on exit.
	/// </summary>
	private void OnCommanderHover(GameObject go, bool state)
	{
		_selectedGlowSprite.gameObject.SetActive(state);
		_selectedGlowSprite.alpha = 0f;
		TweenAlpha.Begin(_selectedGlowSprite.gameObject, 0.05f, 1f);
		
		TweenColor.Begin(_commanderSprite.gameObject, 0.05f, state ? _hover : _normal);
	}
	
	/// <summary>
	/// On release the tint returns to the hover colour, not normal, since the pointer is still over
	/// the button.
	/// </summary>
	private void OnCommanderPress(GameObject go, bool state)
	{
		TweenColor.Begin(_commanderSprite.gameObject, 0.05f, state ? _pressed : _hover);
	}
	
	/// <summary>
	/// Does nothing for an empty slot; the collider is also disabled then, so clicks normally never
	/// reach here.
	/// </summary>
	private void OnCommanderClick(GameObject go)
	{
		if(_commanderData != null)
		{
			CommanderScreenArgs csa;
			csa = new CommanderScreenArgs();
			csa.commanderIdToShow = _commanderData.Id;
			GameObject cs = _stateManager.InstantiateUI(CommandersScreen.RES_ID, csa);
			
			_stateManager.ShowUI(cs);
		}
	}
	
	/// <summary>
	/// An unrecognised districtId leaves the resource icon as it was. A null commander ends early
	/// with a blank thumbnail, no overlay, no experience label and no touch.
	/// </summary>
	public void SetCommanderData(CommanderData commander, string districtId, int expGained, bool involvedInBattle)
	{
		_commanderData = commander;
		
		if(districtId.Equals(Utilities.DISTRICT_KEEP))
		{
			Utilities.ChangeSprite(_resourceIcon, KEEP_ICON);
		}
		else if(districtId.Equals(Utilities.DISTRICT_TIMBER_PRODUCTION))
		{
			Utilities.ChangeSprite(_resourceIcon, TIMBER_ICON);
		}
		else if(districtId.Equals(Utilities.DISTRICT_STONE_PRODUCTION))
		{
			Utilities.ChangeSprite(_resourceIcon, STONE_ICON);
		}
		else if(districtId.Equals(Utilities.DISTRICT_ORE_PRODUCTION))
		{
			Utilities.ChangeSprite(_resourceIcon, ORE_ICON);
		}
		else if(districtId.Equals(Utilities.DISTRICT_FOOD_PRODUCTION))
		{
			Utilities.ChangeSprite(_resourceIcon, FOOD_ICON);
		}
		
		if(commander == null)
		{
			_expLabel.gameObject.SetActive(false);
			Utilities.ChangeSprite(_commanderSprite, NO_CMDR_SPRITE);
			_touchCollider.enabled = false;
			
			_colourOverlay.gameObject.SetActive(false);
			
			return;
		}
		
		_touchCollider.enabled = true;
		Utilities.ChangeSprite(_commanderSprite, string.Format(CMDR_SPRITE, commander.Id));

		
		// The overlay marks a commander who is injured, out of action or travelling.
		_colourOverlay.gameObject.SetActive(commander.Commander.IsInjured || 
			commander.Commander.IsOutOfAction ||
			commander.Commander.State == CommanderState.TRAVELLING);
		
		// Experience shows only for commanders who fought, formatted as the single argument of the
		// localized text.
		_expLabel.gameObject.SetActive(involvedInBattle);
		
		if(involvedInBattle)
		{
			_expLabel.text = string.Format(L10NUtils.Localize(EXP_LOC_KEY), L10NUtils.LocalizeNumber(expGained));
		}
	}
}
