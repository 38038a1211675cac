using UnityEngine;
using Belvevik.Kotr.Services.SettingsModel;

/// <summary>
/// Settings row with a text and a checkbox; Params carries the text's localization key. The
/// checkbox starts at what the row's initialization functions return, and each change calls the
/// callback functions with the new state added.
/// </summary>
public class RowCheckboxWidget : MonoBehaviour, IScrollWidget
{
	public class Params
	{
		public Params(string textId)
		{
			TextId = textId;
		}

		public string TextId { get; private set; }
	}

	[SerializeField]
	private UILabel _label;
	[SerializeField]
	private UIToggle _checkbox;

	private OptionsPanel _panel;
	private CheckboxSettingsRowItem _row;
	private bool _state;

	public void SetData(object data)
	{
		OptionsPanel.WidgetData widgetData = (OptionsPanel.WidgetData)data;
		_panel = widgetData.CallbackTarget;
		_row = (CheckboxSettingsRowItem)widgetData.ModelData;

		_label.text = SettingsRowFunctions.Text(_panel, _row, _row.Params.TextId);

		object state = SettingsRowFunctions.CallAll(_panel, _row.InitializationFunctions);
		_state = state != null && (bool)state;
		_checkbox.isChecked = _state;
		_checkbox.onStateChange -= OnStateChanged;
		_checkbox.onStateChange += OnStateChanged;
	}

	/// <summary>
	/// The toggle also reports its initial state when it starts; only real changes are passed on.
	/// </summary>
	private void OnStateChanged(bool state)
	{
		if (state != _state)
		{
			_state = state;
			SettingsRowFunctions.CallAll(_panel, _row.CallbackFunctions, state);
		}
	}
}
