/// <summary>
/// Map size settings; TileSize is write-only outside the class.
/// </summary>
[System.Serializable]
public class MapDataConfig
{
	public int WorldSize { get; internal set; }
	public int RegionSize { get; internal set; }
	public int ChunkSize { get; internal set; }
	internal int TileSize { set; private get; }
}
