using Belvevik.Kotr.Model;
using UnityEngine;

/// <summary>
/// View data for one equipment button of an EquipmentButtonRow (one slot of an
/// EquipmentButtonRowData). A value type: EquipmentSelectWidget fills it through ref parameters,
/// and a row's slots are set field by field.
/// </summary>
public struct EquipmentButtonData
{
	/// <summary>False hides the button; the other fields are then not used.</summary>
	public bool visible;
	public Equipment equipment;
	public UIAtlas equipmentAtlas;
	public int level;
	public bool unlocked;
	public bool upgradeable;
	public bool isEquippable;
	public bool equipped;
	public bool selected;
	/// <summary>When selected, show the locked sprite for a locked item.</summary>
	public bool highlightLocked;
	public bool researching;
	public float researchProgress;
	public bool doTint;
	public float tintDelay;
	public UIEventListener.VoidDelegate onClick;
}
