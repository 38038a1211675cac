/*
 * Holds the button state for one equipment row, one EquipmentButtonData each for weapon, armour,
 * shield and bag, and edits selection, equipped and tint flags across those slots. Most helpers
 * find a slot by its equipment's Type or Id and skip slots whose equipment is null. Selection
 * helpers differ: SetSelectedResearch and UnselectResearch match slot position,
 * SetSelectedAndEquipped matches the first slot with that type, and RadioSelectButtons matches by
 * Id. Type-based get and set fall back to the bag slot when nothing else matches; Id-based lookups
 * do not.
 */
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class EquipmentButtonRowData
{
    public int level = 0;
    public EquipmentButtonData weaponData;
    public EquipmentButtonData armourData;
    public EquipmentButtonData shieldData;
    public EquipmentButtonData bagData;

    /// <summary>
    /// Clears doTint in every slot so the next Setup does not start the tint again.
    /// </summary>
    public void ResetTint()
    {
        weaponData.doTint = false;
        armourData.doTint = false;
        shieldData.doTint = false;
        bagData.doTint = false;
    }

    public void SetSelectedResearch(EquipmentType type)
    {
        // Exactly one slot ends up selected; BAG maps to the bag slot.
        weaponData.selected = (type == EquipmentType.WEAPON ? true : false);
        armourData.selected = (type == EquipmentType.ARMOUR ? true : false);
        shieldData.selected = (type == EquipmentType.SHIELD ? true : false);
        bagData.selected = (type == EquipmentType.BAG ? true : false);
    }

    public void UnselectResearch()
    {
        weaponData.selected = false;
        armourData.selected = false;
        shieldData.selected = false;
        bagData.selected = false;
    }

    private bool IsAnySelected()
    {
        return weaponData.selected || armourData.selected || shieldData.selected || bagData.selected;
    }

    /// <summary>
    /// Selecting clears every slot first, so at most one slot stays selected; deselecting leaves
    /// the other slots alone. Only the first slot whose type matches, checked weapon, armour,
    /// shield, bag, gets both flags set to the given value.
    /// </summary>
    public void SetSelectedAndEquipped(EquipmentType type, bool selected)
    {
        if (selected && IsAnySelected())
        {
            weaponData.selected = false;
            armourData.selected = false;
            shieldData.selected = false;
            bagData.selected = false;
        }

        if (weaponData.equipment != null && weaponData.equipment.Type == type)
        {
            weaponData.selected = selected;
            weaponData.equipped = selected;
        }
        else if (armourData.equipment != null && armourData.equipment.Type == type)
        {
            armourData.selected = selected;
            armourData.equipped = selected;
        }
        else if (shieldData.equipment != null && shieldData.equipment.Type == type)
        {
            shieldData.selected = selected;
            shieldData.equipped = selected;
        }
        else if (bagData.equipment != null && bagData.equipment.Type == type)
        {
            bagData.selected = selected;
            bagData.equipped = selected;
        }
    }

    /// <summary>
    /// Slots with null equipment keep their old selected value. Example: idToSelect 12 with weapon
    /// Id 12, armour Id 5 and an empty shield leaves weapon selected, armour unselected and shield
    /// unchanged.
    /// </summary>
    public void RadioSelectButtons(int idToSelect)
    {
        if (weaponData.equipment != null)
        {
            weaponData.selected = (weaponData.equipment.Id == idToSelect);
        }

        if (armourData.equipment != null)
        {
            armourData.selected = (armourData.equipment.Id == idToSelect);
        }

        if (shieldData.equipment != null)
        {
            shieldData.selected = (shieldData.equipment.Id == idToSelect);
        }

        if (bagData.equipment != null)
        {
            bagData.selected = (bagData.equipment.Id == idToSelect);
        }
    }
    
    /// <summary>
    /// Unlike SetSelectedAndEquipped, every slot is checked, so all slots with a matching type are
    /// updated, and selection is never touched.
    /// </summary>
    public void SetEquipButtons(EquipmentType type, bool equipped)
    {
        if (weaponData.equipment != null && weaponData.equipment.Type == type)
        {
            weaponData.equipped = equipped;
        }
        
        if (armourData.equipment != null && armourData.equipment.Type == type)
        {
            armourData.equipped = equipped;
        }
        
        if (shieldData.equipment != null && shieldData.equipment.Type == type)
        {
            shieldData.equipped = equipped;
        }
        
        if (bagData.equipment != null && bagData.equipment.Type == type)
        {
            bagData.equipped = equipped;
        }
    }

    public bool Contains(int equipmentId)
    {
        return (weaponData.equipment != null && weaponData.equipment.Id == equipmentId)
        || (armourData.equipment != null && armourData.equipment.Id == equipmentId)
        || (shieldData.equipment != null && shieldData.equipment.Id == equipmentId)
        || (bagData.equipment != null && bagData.equipment.Id == equipmentId);
    }

    /// <summary>
    /// Returns the first slot whose equipment Id matches, checked weapon, armour, shield, bag; with
    /// no match it returns default(EquipmentButtonData).
    /// </summary>
    public EquipmentButtonData GetEquipmentButtonData(int equipmentId)
    {
        if (weaponData.equipment != null && weaponData.equipment.Id == equipmentId)
        {
            return weaponData;
        }
        else if (armourData.equipment != null && armourData.equipment.Id == equipmentId)
        {
            return armourData;
        }
        else if (shieldData.equipment != null && shieldData.equipment.Id == equipmentId)
        {
            return shieldData;
        }
        else if (bagData.equipment != null && bagData.equipment.Id == equipmentId)
        {
            return bagData;
        }
        return default(EquipmentButtonData);
    }

    /// <summary>
    /// With no match on weapon, armour or shield, bagData is returned even when its type does not
    /// match.
    /// </summary>
    public EquipmentButtonData GetEquipmentButtonData(EquipmentType type)
    {
        if (weaponData.equipment != null && weaponData.equipment.Type == type)
        {
            return weaponData;
        }
        else if (armourData.equipment != null && armourData.equipment.Type == type)
        {
            return armourData;
        }
        else if (shieldData.equipment != null && shieldData.equipment.Type == type)
        {
            return shieldData;
        }
        else //must be bag or default;
        {
            return bagData;
        }
    }

    /// <summary>
    /// Data with null equipment is ignored. Otherwise it replaces the first slot of the same type,
    /// and the bag slot when none of the others match.
    /// </summary>
    public void SetEquipmentButtonData(EquipmentButtonData data)
    {
        if (data.equipment != null)
        {
            if (weaponData.equipment != null && weaponData.equipment.Type == data.equipment.Type)
            {
                weaponData = data;
            }
            else if (armourData.equipment != null && armourData.equipment.Type == data.equipment.Type)
            {
                armourData = data;
            }
            else if (shieldData.equipment != null && shieldData.equipment.Type == data.equipment.Type)
            {
                shieldData = data;
            }
            else //must be bag or default;
            {
                bagData = data;
            }
        }
    }

    /// <summary>
    /// Unlike SetEquipmentButtonData there is no fallback: when no slot holds equipment with this
    /// Id, nothing changes.
    /// </summary>
    public void UpdateEquipmentButtonData(EquipmentButtonData data)
    {
        if (data.equipment != null)
        {
            if (weaponData.equipment != null && weaponData.equipment.Id == data.equipment.Id)
            {
                weaponData = data;
            }
            else if (armourData.equipment != null && armourData.equipment.Id == data.equipment.Id)
            {
                armourData = data;
            }
            else if (shieldData.equipment != null && shieldData.equipment.Id == data.equipment.Id)
            {
                shieldData = data;
            }
            else if (bagData.equipment != null && bagData.equipment.Id == data.equipment.Id)
            {
                bagData = data;
            }
        }
    }
}
