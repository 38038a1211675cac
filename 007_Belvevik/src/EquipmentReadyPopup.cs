/*
 * Fills a popup body that describes one equipment item. SetData loads the equipment atlas, points
 * three sprites at it, and writes the troop name, item title, four signed stat modifiers and a
 * level icon from the Equipment and level in args. The host reads GetTexturePath only after
 * SetData has set _imagePath. OnDisable detaches the sprites and unloads the atlas that SetData
 * loaded. The button hides the parent object and opens the commanders screen.
 */
using UnityEngine;
using System;

using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.StateManager.API;
public class EquipmentReadyPopup : MonoBehaviour, IPopupWidget {
	[SerializeField]
	private UILabel _troopType;
	[SerializeField]
	private UILabel _equipName;
	
	[SerializeField]
	private UILabel _attack;
	[SerializeField]
	private UILabel _armour;
	[SerializeField]
	private UILabel _speed;
	[SerializeField]
	private UILabel _carry;
	
	
	[SerializeField] 
	private UISprite _eqLevelSprite;
	[SerializeField] 
	private UISprite _eqImageSprite;
	[SerializeField] 
	private UISprite _eqBG;
	
	[SerializeField] 
	private UIEventListener _viewArmiesButton;

	private string _imagePath;
	IUIStateManager _stateManager;
	private UIAtlas _equipmentAtlas;
	private static readonly string THUMB_ICON = "equipment_tile_icon_{0}";

	void Awake(){
		_stateManager = ClientSingleton.Instance.UIStateManager;
	}
	
	void Start(){
		_viewArmiesButton.onClick += ViewArmiesClick;
	}

	/// <summary>
	/// Each sprite drops its atlas reference before the atlas is unloaded, so none of them keeps
	/// drawing from it.
	/// </summary>
	void OnDisable(){
		_eqImageSprite.atlas = null;
		_eqLevelSprite.atlas = null;
		_eqBG.atlas = null;
		TextureManager.UnloadUIAtlas(_equipmentAtlas);
	}

	public void ViewArmiesClick(GameObject go){
		// The parent object is hidden, not this widget, so the enclosing popup closes as a whole.
		_stateManager.HideUI(transform.parent.gameObject);
		GameObject obj = ClientSingleton.Instance.UIStateManager.InstantiateUI("CommandersScreen");
		_stateManager.ShowUI(obj);
	}

	/// <summary>
	/// Colours a modifier by its sign: 0 shows a white "-", 5 shows a green "+5", and -3 shows a
	/// red "-3" because the int keeps its own minus sign.
	/// </summary>
	private void SetNormalStatValue(UILabel label, int statModifier) {
		if(statModifier == 0) {
			label.text = Utilities.COLOR_White +  "-" + Utilities.COLOR_End;	
		} else if(statModifier > 0) {
			label.text = Utilities.COLOR_KOTR_Green + "+" + statModifier + Utilities.COLOR_End; 
		} else {
			label.text = Utilities.COLOR_KOTR_Red + statModifier.ToString() + Utilities.COLOR_End;	
		}
	}

	public void SetData(params object[] args){
		_equipmentAtlas = TextureManager.LoadUIAtlas("ngui_atlases/equipment_atlas");
		
		_eqImageSprite.atlas = _equipmentAtlas;
		_eqLevelSprite.atlas = _equipmentAtlas;			
		_eqBG.atlas = _equipmentAtlas;
		
		// args[0] is not read here. args[1] must be an Equipment and args[2] a boxed int, or these
		// casts throw.
		var upgradeItem = (Equipment)args[1];	
		int itemLevel = (int)args[2];
		
		
		_imagePath = "troopImages/troop_fullsize_" + upgradeItem.UnitId;
        _troopType.text = L10NUtils.Localize("troop_colon") + " " + L10NUtils.Localize("unit_TRINITY_UNIT_short_"+upgradeItem.UnitId);				
		_equipName.text = L10NUtils.Localize("eq_" + upgradeItem.Id.ToString() + "_title");
		SetNormalStatValue(_attack, upgradeItem.AttackMod);
		SetNormalStatValue(_armour, upgradeItem.ArmourMod);
		SetNormalStatValue(_speed, upgradeItem.SpeedMod);
		SetNormalStatValue(_carry, upgradeItem.CarryMod);

		Utilities.ChangeSprite(_eqImageSprite,string.Format(THUMB_ICON,upgradeItem.Type.ToString().ToLower()));
		// The "00" format pads the level to two digits, so level 7 selects icon_number-07_24px and
		// level 12 selects icon_number-12_24px.
		Utilities.ChangeSprite(_eqLevelSprite,string.Format("icon_number-{0}_24px",itemLevel.ToString("00")));
		Utilities.ChangeSprite(_eqBG,"equipment_tile_bg_selected");	
	}
	
	public bool IsImageGrayScale(){
		return false; 
	}

	public bool ShowCloseButton(){
		return true;
	}

	public bool ShowImage(){
		return true;	
	}

	public bool ShowGlow(){
		return true;
	}
	
	public string GetTexturePath(){
		return _imagePath;
	}

	public float GetBgHeight(){
		return 0;	
	}
}
