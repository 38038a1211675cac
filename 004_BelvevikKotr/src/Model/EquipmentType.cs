/*
 * Equipment kinds numbered 1 to 4, so 0 names no member.
 */
namespace Belvevik.Kotr.Model
{
    public enum EquipmentType
    {
        WEAPON = 1,
        SHIELD = 2,
        ARMOUR = 3,
        BAG = 4
    }
}
