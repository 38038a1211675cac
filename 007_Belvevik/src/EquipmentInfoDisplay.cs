/*
 * Fills a name, a description and a thumbnail sprite for one Equipment, using the same
 * "eq_<Id>_title" and "eq_<Id>_desc" keys as EquipmentInfoColumn and a sprite name built from the
 * lower-cased equipment type.
 */
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using UnityEngine;

public class EquipmentInfoDisplay : MonoBehaviour 
{
	private static readonly string THUMB_ICON = "equipment_thumb_{0}_01";
	
    [SerializeField]
	private UILabel _equipmentName;
	[SerializeField]
	private UILabel _equipmentDescription;
	[SerializeField]
	private UISprite _equipmentIcon;
	
    public void SetData(Equipment equipment)
    {
		_equipmentName.text = L10NUtils.Localize("eq_" + equipment.Id + "_title");
		_equipmentDescription.text = L10NUtils.Localize("eq_" + equipment.Id + "_desc");
		_equipmentIcon.spriteName = string.Format(THUMB_ICON, equipment.Type.ToString().ToLower());
	}
}
