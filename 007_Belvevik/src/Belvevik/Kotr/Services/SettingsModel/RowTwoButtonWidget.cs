/*
 * Widget for a settings row with a label and two buttons. SetData stores the panel and the row
 * from the widget data, fills the label from the row's localize functions or its text key,
 * localizes both button captions directly from their keys, and hooks the click handlers. The
 * handlers use the stored panel and row, so a click can only be handled after SetData has run at
 * least once.
 */
using UnityEngine;
using Belvevik.Kotr.Services.SettingsModel;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Settings row with a text and two buttons; Params carries their localization keys. The first
/// button calls the row's first callback function, the second button the second one.
/// </summary>
public class RowTwoButtonWidget : MonoBehaviour, IScrollWidget
{
	public class Params
	{
		public string TextId { get; set; }
		public string Button1TextId { get; set; }
		public string Button2TextId { get; set; }
	}

	[SerializeField]
	private UILabel _label;
	[SerializeField]
	private UILabel _button1Label;
	[SerializeField]
	private UIEventListener _button1;
	[SerializeField]
	private UILabel _button2Label;
	[SerializeField]
	private UIEventListener _button2;

	private OptionsPanel _panel;
	private TwoButtonSettingsRowItem _row;

	public void SetData(object data)
	{
		OptionsPanel.WidgetData widgetData = (OptionsPanel.WidgetData)data;
		_panel = widgetData.CallbackTarget;
		_row = (TwoButtonSettingsRowItem)widgetData.ModelData;

		_label.text = SettingsRowFunctions.Text(_panel, _row, _row.Params.TextId);
		_button1Label.text = L10NUtils.Localize(_row.Params.Button1TextId);
		_button2Label.text = L10NUtils.Localize(_row.Params.Button2TextId);

		// Removing each handler before adding it keeps exactly one subscription per button when
		// SetData runs again, for example when a pooled widget is reused for another row.
		_button1.onClick -= OnButton1Clicked;
		_button1.onClick += OnButton1Clicked;
		_button2.onClick -= OnButton2Clicked;
		_button2.onClick += OnButton2Clicked;
	}

	private void OnButton1Clicked(GameObject go)
	{
		SettingsRowFunctions.Call(_panel, _row.CallbackFunctions[0]);
	}

	private void OnButton2Clicked(GameObject go)
	{
		SettingsRowFunctions.Call(_panel, _row.CallbackFunctions[1]);
	}
}
