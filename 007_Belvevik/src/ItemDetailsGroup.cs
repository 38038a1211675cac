/*
 * Fills a details panel for a recipe's item. The first buff's applies-to and scenario texts share
 * one label on two lines, the buff value and the commander level requirement get their own labels,
 * and a large sprite shows the item, optionally in grayscale.
 */
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Belvevik.Kotr.Services;

public class ItemDetailsGroup : MonoBehaviour {
	[SerializeField]
	private UILabel _appliesToLabel;

	[SerializeField]
	private UILabel _percentBuffLabel;

	[SerializeField]
	private UILabel _requirementLabel;

	[SerializeField]
	private CraftSpriteController _bigItemSpriteController;

	public void SetupItem(Recipe recipe, bool grayScale, int level) {
		// Only the buff at position 0 is shown; an empty buff collection makes the indexing throw.
		int index = 0;
		string appliesTo = Utilities.CraftingBuffAppliesToLocale(recipe.Item.CommanderItemInfo.Buffs[index], true);
		appliesTo += "\n" + Utilities.CraftingBuffScenarioToLocale(recipe.Item.CommanderItemInfo.Buffs[index], true);

		_appliesToLabel.text = appliesTo;
		_percentBuffLabel.text = Utilities.CraftingBuffValueToLocale(recipe.Item.CommanderItemInfo.Buffs[index], true);

		_requirementLabel.text = string.Format(L10NUtils.Localize("crafting_inv_commander_lvl_req"), L10NUtils.LocalizeNumber(recipe.Item.CommanderItemInfo.CommanderLevel));

		_bigItemSpriteController.GrayScale = grayScale;

		// The sprite is built from a new ItemInfo made from the recipe item's id and type and the
		// caller's level. GrayScale is set before SetupItem.
		ItemInfo info = ItemInfo.CreateDebugItem(recipe.Item.ItemId, recipe.Item.Type, level);
		_bigItemSpriteController.SetupItem(info);
	}
}
