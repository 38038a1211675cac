/// <summary>
/// One step of a found path, in path-finding grid coordinates: the cell (X, Y) and its parent
/// cell (PX, PY), the next cell toward the start of the path.
/// </summary>
public struct PathFinderNode
{
	public int X;
	public int Y;
	public int PX;
	public int PY;
}
