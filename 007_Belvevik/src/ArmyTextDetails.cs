/*
 * Fills eight pairs of name and count labels from a commander's troop slots, and marks slots past
 * the army's slot count as locked.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;

public class ArmyTextDetails : MonoBehaviour
{
	[SerializeField] private UILabel[] _unitNames = new UILabel[8];
	[SerializeField] private UILabel[] _unitNumbers = new UILabel[8];
	
	/// <summary>
	/// slotIndex must fall within the serialized label arrays, which are indexed 0 to 7 below.
	/// </summary>
	public void SetLabelText( int slotIndex, string text )
	{
		_unitNames[slotIndex].text = text;
	}

	public void SetLabelNumberText( int slotIndex, string text )
	{
		_unitNumbers[slotIndex].text = text;
	}
	
	private string GetUnitName(int id)
	{
		return L10NUtils.Localize("unit_TRINITY_UNIT_short_" + id);
	}
	
	public void SetCommanderData(CommanderData data)
	{	
		// When there is no commander or army, the labels keep their previous text.
		if(data.Commander != null && data.Commander.Army != null)
		{			
			var troopSlots = data.Commander.Army.TroopSlots;
		
			for(int i = 0; i < 8; i++)
			{
				if(i < troopSlots.Count)
				{
					UnitSlot slot = troopSlots[i];
					
					// A UnitId of 0 or below marks an empty slot, which shows the empty text and
					// no count.
					SetLabelText(i, slot.UnitId > 0 ? GetUnitName(slot.UnitId) : L10NUtils.Localize("troop_button_empty"));
					SetLabelNumberText(i, slot.UnitId > 0 ? string.Empty + slot.Count : string.Empty);
				}
				else
				{
					SetLabelText(i, L10NUtils.Localize("troop_button_locked"));
					SetLabelNumberText(i, string.Empty);
				}
			}
		}
	}
}
