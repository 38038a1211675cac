using Belvevik.Kotr.Api;

/// <summary>
/// What a tournament tab carries in its BelvevikTabData args[0]: the tournament's phase, which sets
/// the tab's look (TournamentTabWidget), and the index of the segment the tab shows.
/// </summary>
public class TournamentTabData
{
	public TournamentRunningMode runningMode;
	public int segmentIndex;
}
