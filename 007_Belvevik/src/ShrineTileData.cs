/// <summary>
/// The level range of the players that may attack a shrine: MinLevel 0 means no lower limit and a
/// MaxLevel above 900 no upper limit.
/// </summary>
public class ShrineTileData
{
	public int MinLevel { get; set; }

	public int MaxLevel { get; set; }
}
