/// <summary>
/// A row of the settings panel (OptionsPanel): it gets its model row and the panel to call back,
/// packed as an OptionsPanel.WidgetData.
/// </summary>
public interface IScrollWidget
{
	void SetData(object data);
}
