/// <summary>
/// Extra argument of the commander info popup (after the popup name and the commander): HIRED
/// shows the commander as just hired (the unlock panel) instead of the plain info panel.
/// </summary>
public enum CommanderInfoArgs
{
	HIRED
}
