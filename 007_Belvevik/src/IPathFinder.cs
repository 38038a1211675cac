using Belvevik.Kotr.Model.WorldMap;

/// <summary>
/// Finds a path between two cells of a grid of move costs (0 = impassable), with the search
/// settings below. FindPath returns null when there is no path within the limits.
/// </summary>
public interface IPathFinder
{
	HeuristicFormula Formula { get; set; }

	/// <summary>Whether diagonal steps are allowed.</summary>
	bool Diagonals { get; set; }

	/// <summary>Whether a diagonal step costs its true length (1.41 of a straight one) instead of 1.</summary>
	bool HeavyDiagonals { get; set; }

	/// <summary>Multiplier of the heuristic estimate.</summary>
	int HeuristicEstimate { get; set; }

	/// <summary>Whether a step that changes direction costs extra.</summary>
	bool PunishChangeDirection { get; set; }

	/// <summary>Whether, among cells of equal estimate, the ones nearest the straight start-end line go first.</summary>
	bool TieBreaker { get; set; }

	/// <summary>Number of examined cells after which the search stops looking for the cheapest path and heads for the end.</summary>
	int QuickFindAndOptimizeLimit { get; set; }

	/// <summary>Number of examined cells after which the search gives up.</summary>
	int MaxToFindLimit { get; set; }

	bool DebugProgress { get; set; }

	bool DebugFoundPath { get; set; }

	PathFinderResult FindPath(MapPoint start, MapPoint end);
}
