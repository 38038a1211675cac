/*
 * Shows one unit type's share of an army as an icon plus a percentage label, hiding the icon and
 * greying the label when the count is not positive.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using static Belvevik.Kotr.Model.UnitSpec;
using Belvevik.Shared.Utility.Locale;

public class ArmyBreakdownWidget : MonoBehaviour
{
	[SerializeField] private UILabel _value;
	[SerializeField] private UISprite _icon;

	private static string UNIT_TYPE_ICON_PREFIX = "icon_16px_{0}";

	public void Init(UnitType type)
	{
		Utilities.ChangeSprite(_icon, string.Format(UNIT_TYPE_ICON_PREFIX, type.ToString().ToLower()));
		SetData(0);
	}

	public void SetData(int count)
	{
		_icon.gameObject.SetActive(count > 0);
		_value.color = count > 0 ? Color.white : Utilities.KOTR_Grey_Color;
		// Zero shows a plain dash; any other count, negatives included, is localized and suffixed
		// with a percent sign.
		_value.text = count == 0 ? "-" : string.Format("{0}%", L10NUtils.LocalizeNumber(count));
	}
}
