using UnityEngine;
using Belvevik.Kotr.Services.SettingsModel;

/// <summary>
/// Heading row of the settings; Params carries the heading's localization key.
/// </summary>
public class RowTitleWidget : MonoBehaviour, IScrollWidget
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

	public void SetData(object data)
	{
		OptionsPanel.WidgetData widgetData = (OptionsPanel.WidgetData)data;
		TitleSettingsRowItem row = (TitleSettingsRowItem)widgetData.ModelData;
		_label.text = SettingsRowFunctions.Text(widgetData.CallbackTarget, row, row.Params.TextId);
	}
}
