/// <summary>
/// What one tab of a BelvevikScrollTabsWidget shows: its id (returned by SelectedTabData), its
/// label text, and free arguments for the screen that owns the tabs. A value type, so an array of
/// it can be filled field by field right after it is created.
/// </summary>
public struct BelvevikTabData
{
	public string id;
	public string label;
	public object[] args;
}
