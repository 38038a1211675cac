/*
 * Holds a path's node list and its length, set at construction and changeable only by subclasses.
 */
using System.Collections.Generic;

public class PathFinderResult
{
	public PathFinderResult(List<PathFinderNode> nodes, float length)
	{
		Nodes = nodes;
		Length = length;
	}

	public List<PathFinderNode> Nodes
	{
		get;
		protected set;
	}

	public float Length
	{
		get;
		protected set;
	}
}
