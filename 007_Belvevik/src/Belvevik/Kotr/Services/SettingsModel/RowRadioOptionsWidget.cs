using UnityEngine;
using Belvevik.Kotr.Services.SettingsModel;
using Belvevik.Shared.Utility.Locale;

/// <summary>
/// Settings row with a text and one radio option per entry of ButtonText, in that order, built
/// under the options holder. An option starts checked when the row's initialization functions
/// return true for its name; a change calls the callback functions with the option's name and
/// its new state added.
/// </summary>
public class RowRadioOptionsWidget : MonoBehaviour, IScrollWidget
{
	public class Params
	{
		public string TextId { get; set; }
		public string[] ButtonText { get; set; }
	}

	[SerializeField]
	private UILabel _label;
	[SerializeField]
	private Transform _optionsHolder;

	private OptionsPanel _panel;
	private RadioOptionsSettingsRowItem _row;

	public void SetData(object data)
	{
		OptionsPanel.WidgetData widgetData = (OptionsPanel.WidgetData)data;
		_panel = widgetData.CallbackTarget;
		_row = (RadioOptionsSettingsRowItem)widgetData.ModelData;

		_label.text = SettingsRowFunctions.Text(_panel, _row, _row.Params.TextId);

		foreach (string option in _row.Params.ButtonText)
		{
			GameObject optionObject = new GameObject(option);
			optionObject.transform.parent = _optionsHolder;
			optionObject.AddComponent<UILabel>().text = L10NUtils.Localize(option);

			UIToggle toggle = optionObject.AddComponent<UIToggle>();
			toggle.radioButtonRoot = _optionsHolder;
			object state = SettingsRowFunctions.CallAll(_panel, _row.InitializationFunctions, option);
			bool lastState = state != null && (bool)state;
			toggle.isChecked = lastState;

			// The toggle also reports its initial state when it starts; only real changes are
			// passed on.
			string optionName = option;
			toggle.onStateChange += delegate(bool isChecked)
			{
				if (isChecked != lastState)
				{
					lastState = isChecked;
					SettingsRowFunctions.CallAll(_panel, _row.CallbackFunctions, optionName, isChecked);
				}
			};
		}
	}
}
