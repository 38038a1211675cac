using Belvevik.Kotr.Model;

/// <summary>
/// The first tab argument of a commander tab (CommanderTabWidget): the commander in that roster
/// slot, or null for an empty slot.
/// </summary>
public class CommanderTabWidgetData
{
	public CommanderData commanderData;
}
