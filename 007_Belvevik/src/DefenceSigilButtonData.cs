using Belvevik.Kotr.Model;

/// <summary>
/// Scroll list data for one DefenceSigilButton of the login report: the attacker whose sigil is
/// shown and the id of the battle whose report opens on click.
/// </summary>
public class DefenceSigilButtonData
{
	public string userId;
	public KingdomInfo info;
	public string battleId;
}
