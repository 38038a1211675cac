using UnityEngine;
using Belvevik.Kotr.Services.SettingsModel;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Settings row with a text and one button; Params carries their localization keys. A click
/// calls the row's callback functions.
/// </summary>
public class RowButtonWidget : MonoBehaviour, IScrollWidget
{
	public class Params
	{
		public string TextId { get; set; }
		public string ButtonTextId { get; set; }
	}

	[SerializeField]
	private UILabel _label;
	[SerializeField]
	private UILabel _buttonLabel;
	[SerializeField]
	private UIEventListener _button;

	private OptionsPanel _panel;
	private ButtonSettingsRowItem _row;

	public void SetData(object data)
	{
		OptionsPanel.WidgetData widgetData = (OptionsPanel.WidgetData)data;
		_panel = widgetData.CallbackTarget;
		_row = (ButtonSettingsRowItem)widgetData.ModelData;

		_label.text = SettingsRowFunctions.Text(_panel, _row, _row.Params.TextId);
		_buttonLabel.text = L10NUtils.Localize(_row.Params.ButtonTextId);

		_button.onClick -= OnButtonClicked;
		_button.onClick += OnButtonClicked;
	}

	private void OnButtonClicked(GameObject go)
	{
		SettingsRowFunctions.CallAll(_panel, _row.CallbackFunctions);
	}
}
