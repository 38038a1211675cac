/// <summary>
/// How a path finder estimates the remaining cost from a cell to the end cell (dx, dy being the
/// distances along the axes), before it is multiplied by the finder's HeuristicEstimate.
/// </summary>
public enum HeuristicFormula
{
	/// <summary>The squared straight-line distance, dx * dx + dy * dy: no square root, and it favours
	/// heading straight for the end over finding the cheapest path.</summary>
	EuclideanNoSQR
}
