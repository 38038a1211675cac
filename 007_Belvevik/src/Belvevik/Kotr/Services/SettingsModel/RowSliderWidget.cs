using UnityEngine;
using Belvevik.Kotr.Services.SettingsModel;

/// <summary>
/// Settings row with a text and a slider from Min to Max in Steps steps. The slider starts at
/// what the row's initialization functions return, and each change calls the callback functions
/// with the new value (between Min and Max) added.
/// </summary>
public class RowSliderWidget : MonoBehaviour, IScrollWidget
{
	public class Params
	{
		public Params(string textId, float min, float max, int steps)
		{
			TextId = textId;
			Min = min;
			Max = max;
			Steps = steps;
		}

		public string TextId { get; private set; }
		public float Min { get; private set; }
		public float Max { get; private set; }
		public int Steps { get; private set; }
	}

	[SerializeField]
	private UILabel _label;
	[SerializeField]
	private UISlider _slider;

	private OptionsPanel _panel;
	private SliderSettingsRowItem _row;

	public void SetData(object data)
	{
		OptionsPanel.WidgetData widgetData = (OptionsPanel.WidgetData)data;
		_panel = widgetData.CallbackTarget;
		_row = (SliderSettingsRowItem)widgetData.ModelData;

		_label.text = SettingsRowFunctions.Text(_panel, _row, _row.Params.TextId);

		// The initial value is set before listening, so it is not reported back.
		_slider.onValueChange -= OnValueChanged;
		object value = SettingsRowFunctions.CallAll(_panel, _row.InitializationFunctions);
		if (value != null && _row.Params.Max != _row.Params.Min)
		{
			_slider.sliderValue = ((float)value - _row.Params.Min) / (_row.Params.Max - _row.Params.Min);
		}
		_slider.onValueChange += OnValueChanged;
	}

	/// <summary>
	/// With 5 steps from 0 to 1, a slider at 0.3 gives 0.25.
	/// </summary>
	private void OnValueChanged(float sliderValue)
	{
		if (_row.Params.Steps > 1)
		{
			sliderValue = Mathf.Round(sliderValue * (_row.Params.Steps - 1)) / (_row.Params.Steps - 1);
		}

		float value = _row.Params.Min + sliderValue * (_row.Params.Max - _row.Params.Min);
		SettingsRowFunctions.CallAll(_panel, _row.CallbackFunctions, value);
	}
}
