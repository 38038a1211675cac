/// <summary>
/// How an inventory cell (IRowEntryWidget) is shown: an empty slot, a locked slot, a filled slot,
/// or the filled slot that is currently selected. Empty and locked cells ignore clicks.
/// </summary>
public enum WidgetDisplayState
{
	Empty,
	Locked,
	Selected,
	Normal
}
