using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility.Locale;

public class RecipeViewSorter
{
    public static int Compare(Recipe x, Recipe y)
    {
        // Same reference gives 0 at once, so a recipe never compares unequal to itself.
        if (x == y) return 0;

        // Researched recipes come before non-researched recipes
        if (x.IsResearched && !y.IsResearched) return -1;
        if (!x.IsResearched && y.IsResearched) return 1;

        // Recipes with an availible item level come before recipes without
        bool xAvailable = x.ItemLevelAvailability.Contains(true);
        bool yAvailable = y.ItemLevelAvailability.Contains(true);
        if (xAvailable && !yAvailable) return -1;
        if (!xAvailable && yAvailable) return 1;

        // Put recipes with the same set together
        if (x.Item.CommanderItemInfo.Set.Id < y.Item.CommanderItemInfo.Set.Id) return -1;
        if (x.Item.CommanderItemInfo.Set.Id > y.Item.CommanderItemInfo.Set.Id) return 1;

        // Put recipes in the set in order (eg. head, gloves, body, ...)
        int xSlotPriority = GetSlotPriority(x.Item.CommanderItemInfo.SlotType, x.Item.CommanderItemInfo.IsTwoHanded);
        int ySlotPriority = GetSlotPriority(y.Item.CommanderItemInfo.SlotType, y.Item.CommanderItemInfo.IsTwoHanded);
        if (xSlotPriority < ySlotPriority) return -1;
        if (xSlotPriority > ySlotPriority) return 1;
        
        // Fall back to alphabetic order
        string xSetAndItem = string.Format(L10NUtils.Localize("crafting_set_and_item_format"), 
            L10NUtils.Localize(string.Format("crafting_sets_name_{0:D4}", x.Item.CommanderItemInfo.Set.Id)), 
            L10NUtils.Localize(string.Format("crafting_item_name_{0:D4}", x.Item.ItemId)));
        string ySetAndItem = string.Format(L10NUtils.Localize("crafting_set_and_item_format"), 
            L10NUtils.Localize(string.Format("crafting_sets_name_{0:D4}", y.Item.CommanderItemInfo.Set.Id)), 
            L10NUtils.Localize(string.Format("crafting_item_name_{0:D4}", y.Item.ItemId)));
        return string.Compare(xSetAndItem, ySetAndItem);
    }


    /// <summary>
    /// Lower numbers sort first: trinket 0, body 1, hand 2 (3 when two-handed), helm 4, legs 5,
    /// everything else 6.
    /// </summary>
    private static int GetSlotPriority(SlotType type, bool isTwoHanded)
    {
        if (type == SlotType.TRINKET) return 0;
        if (type == SlotType.BODY) return 1;
        if (type == SlotType.HAND) return isTwoHanded ? 3 : 2;
        if (type == SlotType.HELM) return 4;
        if (type == SlotType.LEGS) return 5;
        return 6;
    }
}
