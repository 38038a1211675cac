/*
 * Fills a district row with its localized name and a header icon chosen from the district id. The
 * name key is built by formatting the id into the localization pattern, so every id gets a key. An
 * id that matches none of the five district constants leaves the icon sprite unchanged. For
 * example, DISTRICT_FOOD_PRODUCTION selects "icon-header_food".
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class CommanderDefenseInfo : MonoBehaviour 
{
	[SerializeField]
	private UILabel _districtName;
	[SerializeField]
	private UISprite _icon;

	private static readonly string DISTRICT_ICON_PREFIX = "icon-header_{0}";
	private static readonly string FOOD_ICON = "food";
	private static readonly string ORE_ICON = "ore";
	private static readonly string WOOD_ICON = "timber";
	private static readonly string KEEP_ICON = "silver";
	private static readonly string STONE_ICON = "stone";

	private static readonly string DISTRICT_LOC_KEY = "settlement_district_{0}";
	public void SetData(string districtId)
	{
		_districtName.text = L10NUtils.Localize(string.Format(DISTRICT_LOC_KEY, districtId));
		if(Utilities.DISTRICT_FOOD_PRODUCTION.Equals(districtId))
		{
			Utilities.ChangeSprite(_icon, string.Format(DISTRICT_ICON_PREFIX, FOOD_ICON));
		}
		else if(Utilities.DISTRICT_ORE_PRODUCTION.Equals(districtId))
		{
			Utilities.ChangeSprite(_icon, string.Format(DISTRICT_ICON_PREFIX, ORE_ICON));
		} 
		else if (Utilities.DISTRICT_STONE_PRODUCTION.Equals(districtId))
		{
			Utilities.ChangeSprite(_icon, string.Format(DISTRICT_ICON_PREFIX, STONE_ICON));
		}
		else if (Utilities.DISTRICT_TIMBER_PRODUCTION.Equals(districtId))
		{
			Utilities.ChangeSprite(_icon, string.Format(DISTRICT_ICON_PREFIX, WOOD_ICON));
		}
		else if (Utilities.DISTRICT_KEEP.Equals(districtId))
		{
			Utilities.ChangeSprite(_icon, string.Format(DISTRICT_ICON_PREFIX, KEEP_ICON));
		}
	}
}
