/*
 * Item-related enums. ItemType uses char literals, so its values are character codes, while the
 * others number from 0.
 */
namespace Belvevik.Kotr.Model.Items
{
	public enum CraftingType {CRAFTING_STONE = 0}
    public enum CommanderUseType { ALL = 0, MEREK, FARG, STRAJEN }
    /// <summary>
    /// SlotType values are explicit, with NONE as 5.
    /// </summary>
    public enum SlotType { HAND = 0, LEGS = 1, BODY = 2, HELM = 3, TRINKET = 4, NONE = 5 }
    public enum MaterialType
    {
        SET = 0,
        TROOP = 1,
        BUFF = 2,
        SCENARIO = 3,
        SIEGE = 4
    };
    public enum ItemType
    {
        ITEM = 'I',
        MATERIAL = 'M',
        CRAFTING_STONE = 'C',
        CHEST = 'H',
        TROOPS = 'T',
        GOLD = 'G'
    }
}
