using Belvevik.Kotr.Services.SettingsModel;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// One root category tile of the options panel: a coloured circle with the category's icon and
/// title. A click asks the panel to open the category.
/// </summary>
public class CategoryBadge : MonoBehaviour
{
	[SerializeField]
	private UISprite _circle;
	[SerializeField]
	private UISprite _icon;
	[SerializeField]
	private UILabel _title;
	[SerializeField]
	private UIEventListener _button;

	private RootCategory _category;
	private OptionsPanel _panel;

	private void Awake()
	{
		_button.onClick += Clicked;
	}

	public void SetData(RootCategory category, OptionsPanel panel)
	{
		_category = category;
		_panel = panel;

		_circle.color = category.CircleColor;
		_icon.spriteName = category.IconName;
		_title.text = L10NUtils.Localize(category.Title);
	}

	private void Clicked(GameObject go)
	{
		if (_panel != null)
		{
			_panel.CategoryBadgeClicked(_category.CategoryToOpen);
		}
	}
}
