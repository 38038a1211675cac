using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;

/// <summary>
/// A* search over a grid of move costs indexed [x][y]: 0 is impassable, any other value is the cost
/// of stepping onto that cell. The grid is read on every search, so changes to it between searches
/// count. The result lists the path from the end cell back to the start cell, each node linked to
/// its parent toward the start; its Length is the summed step cost.
/// </summary>
public class PathFinderFast : IPathFinder
{
	private const float DIAGONAL_LENGTH = 1.41421356f;
	private const float TIE_BREAKER_WEIGHT = 0.001f;

	private static readonly int[,] STRAIGHT_STEPS = { { 0, -1 }, { 1, 0 }, { 0, 1 }, { -1, 0 } };
	private static readonly int[,] ALL_STEPS = { { 0, -1 }, { 1, 0 }, { 0, 1 }, { -1, 0 }, { 1, -1 }, { 1, 1 }, { -1, 1 }, { -1, -1 } };

	private readonly byte[][] _grid;
	private readonly int _width;
	private readonly int _height;

	// Per-cell search state, indexed y * _width + x and reused between searches.
	private readonly float[] _costSoFar;
	private readonly int[] _parent;
	private readonly byte[] _status;
	private const byte OPEN = 1;
	private const byte CLOSED = 2;

	public PathFinderFast(byte[][] grid)
	{
		_grid = grid;
		_width = grid.Length;
		_height = grid[0].Length;
		_costSoFar = new float[_width * _height];
		_parent = new int[_width * _height];
		_status = new byte[_width * _height];
	}

	public HeuristicFormula Formula { get; set; }

	public bool Diagonals { get; set; }

	public bool HeavyDiagonals { get; set; }

	public int HeuristicEstimate { get; set; }

	public bool PunishChangeDirection { get; set; }

	public bool TieBreaker { get; set; }

	public int QuickFindAndOptimizeLimit { get; set; }

	public int MaxToFindLimit { get; set; }

	public bool DebugProgress { get; set; }

	public bool DebugFoundPath { get; set; }

	public PathFinderResult FindPath(MapPoint start, MapPoint end)
	{
		Array.Clear(_status, 0, _status.Length);

		int startIndex = start.Y * _width + start.X;
		int endIndex = end.Y * _width + end.X;
		int[,] steps = Diagonals ? ALL_STEPS : STRAIGHT_STEPS;
		int stepCount = steps.GetLength(0);

		PriorityQueue<int, float> open = new PriorityQueue<int, float>();
		_costSoFar[startIndex] = 0f;
		_parent[startIndex] = startIndex;
		_status[startIndex] = OPEN;
		open.Enqueue(startIndex, Estimate(start.X, start.Y, start, end));

		int examined = 0;
		bool found = false;
		while (open.Count > 0)
		{
			int index = open.Dequeue();
			if (_status[index] == CLOSED)
			{
				// A cell queued again at a lower cost leaves its older queue entries behind.
				continue;
			}
			_status[index] = CLOSED;

			if (index == endIndex)
			{
				found = true;
				break;
			}

			examined++;
			if (MaxToFindLimit > 0 && examined > MaxToFindLimit)
			{
				break;
			}
			// Past the quick-find limit the cost so far no longer orders the search, only the
			// distance to the end does.
			bool quickFind = QuickFindAndOptimizeLimit > 0 && examined > QuickFindAndOptimizeLimit;

			int x = index % _width;
			int y = index / _width;
			int parentIndex = _parent[index];
			int parentDx = x - parentIndex % _width;
			int parentDy = y - parentIndex / _width;

			for (int s = 0; s < stepCount; s++)
			{
				int nx = x + steps[s, 0];
				int ny = y + steps[s, 1];
				if (nx < 0 || ny < 0 || nx >= _width || ny >= _height)
				{
					continue;
				}

				byte cellCost = _grid[nx][ny];
				if (cellCost == 0)
				{
					continue;
				}

				int next = ny * _width + nx;
				if (_status[next] == CLOSED)
				{
					continue;
				}

				bool diagonal = steps[s, 0] != 0 && steps[s, 1] != 0;
				float stepCost = cellCost * (diagonal && HeavyDiagonals ? DIAGONAL_LENGTH : 1f);
				if (PunishChangeDirection && index != startIndex && (steps[s, 0] != parentDx || steps[s, 1] != parentDy))
				{
					stepCost += cellCost;
				}

				float cost = _costSoFar[index] + stepCost;
				if (_status[next] == OPEN && cost >= _costSoFar[next])
				{
					continue;
				}

				_costSoFar[next] = cost;
				_parent[next] = index;
				_status[next] = OPEN;
				float estimate = Estimate(nx, ny, start, end);
				open.Enqueue(next, quickFind ? estimate : cost + estimate);
			}
		}

		if (DebugProgress)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.DEBUG, string.Format("PathFinderFast: examined {0} cells, path {1}", examined, found ? "found" : "not found"));
		}

		if (!found)
		{
			return null;
		}

		List<PathFinderNode> nodes = new List<PathFinderNode>();
		int current = endIndex;
		while (true)
		{
			int parent = _parent[current];
			PathFinderNode node = new PathFinderNode();
			node.X = current % _width;
			node.Y = current / _width;
			node.PX = parent % _width;
			node.PY = parent / _width;
			nodes.Add(node);
			if (current == startIndex)
			{
				break;
			}
			current = parent;
		}

		if (DebugFoundPath)
		{
			Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.DEBUG, string.Format("PathFinderFast: path of {0} nodes, length {1}", nodes.Count, _costSoFar[endIndex]));
		}

		return new PathFinderResult(nodes, _costSoFar[endIndex]);
	}

	private float Estimate(int x, int y, MapPoint start, MapPoint end)
	{
		int dx = Math.Abs(x - end.X);
		int dy = Math.Abs(y - end.Y);
		// HeuristicFormula.EuclideanNoSQR, the one formula there is.
		float h = dx * dx + dy * dy;
		h *= HeuristicEstimate;

		if (TieBreaker)
		{
			// The cross product of (cell - end) and (start - end) is 0 on the straight line.
			int dx1 = x - end.X;
			int dy1 = y - end.Y;
			int dx2 = start.X - end.X;
			int dy2 = start.Y - end.Y;
			h += Math.Abs(dx1 * dy2 - dx2 * dy1) * TIE_BREAKER_WEIGHT;
		}
		return h;
	}
}
