/// <summary>
/// Arguments for opening the CommandersScreen: the mode to open in, the commander whose tab is
/// selected, whether the roster scrolls to the next unlockable commander, and whether the
/// commander busts stay loaded when the screen closes.
/// </summary>
public struct CommanderScreenArgs
{
	public CommandersScreen.ScreenMode mode;
	public int commanderIdToShow;
	public bool rosterAnimateToUnlockableCommander;
	public bool shouldNotUnloadCommanderBusts;
}
