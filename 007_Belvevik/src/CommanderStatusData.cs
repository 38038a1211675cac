using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Pve;

/// <summary>
/// What the commander status widgets show for one commander, gathered by
/// CommanderArmyPanelMediator.RefreshCommanderStatusData: the commander, the kingdom's current
/// resources, the heal time (seconds; 0 unless injured), and the target of the current mission
/// (the defender's user id, the PvE target, or the battle report of a returning army).
/// dontClearForUnknown keeps target info shown while the target is not known yet.
/// </summary>
public class CommanderStatusData
{
	public CommanderData commanderData;
	public Resources kingdomResources;
	public long totalHealTime;
	public string userId;
	public Target pveTarget;
	public BattleReport report;
	public bool dontClearForUnknown;
}
