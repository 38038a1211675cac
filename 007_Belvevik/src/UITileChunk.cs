/*
 * Groups the tiles of one rectangular map chunk, keeping a list for ordered drawing and a
 * dictionary for lookup by position. A second tile added at an occupied position is kept out of
 * both and recorded instead, and ProcessErrorTiles later logs one warning per such position and
 * forgets them.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Lumberjack;

public class UITileChunk
{
    public MapPoint TopLeft;
    public MapPoint BottomRight;
    private readonly List<DigitBaseTile> _tileList = new List<DigitBaseTile>();

    private readonly Dictionary<MapPoint, DigitBaseTile> _tileDict = new Dictionary<MapPoint, DigitBaseTile>();
    private readonly Dictionary<MapPoint, DigitBaseTile> _errorDict = new Dictionary<MapPoint, DigitBaseTile>();

    public bool ShouldRender = true;

    public List<DigitBaseTile> Tiles
    {
        get { return _tileList; }
    }

    /// <summary>
    /// Only the first tile at a position is stored; later ones are recorded once per position and
    /// never drawn.
    /// </summary>
    public void AddTile(DigitBaseTile tile)
    {
        var position = tile.GetTilePosition();
        if (!_tileDict.ContainsKey(position))
        {
            _tileList.Add(tile);
            _tileDict.Add(position, tile);
        }
        else
        {
            if (!_errorDict.ContainsKey(position))
                _errorDict.Add(position, tile);
        }
    }

    /// <summary>
    /// The dictionary entry is found by the tile's current position, so the tile must not have
    /// moved since it was added.
    /// </summary>
    public void RemoveTile(DigitBaseTile tile)
    {
        _tileList.Remove(tile);
        _tileDict.Remove(tile.GetTilePosition());
    }

    public void SetMapPoints(int topLeftX, int topLeftY, int bottomRightX, int bottomRightY)
    {
        TopLeft = new MapPoint(topLeftX, topLeftY);
        BottomRight = new MapPoint(bottomRightX, bottomRightY);
    }

    /// <summary>
    /// Returns null when no tile is stored at the point.
    /// </summary>
    public DigitBaseTile GetTile(MapPoint p)
    {
        DigitBaseTile tile = null;

        _tileDict.TryGetValue(p, out tile);

        return tile;
    }

    public bool ContainsTile(MapPoint p)
    {
        return _tileDict.ContainsKey(p);
    }

    /// <summary>
    /// Each duplicated position is logged once, however many extra tiles hit it, and clearing lets
    /// the same position be reported again after new duplicates.
    /// </summary>
    public void ProcessErrorTiles()
    {
        foreach (var point in _errorDict.Keys)
        {
            Logger.LogUi(LogLevel.WARN, string.Format("Warning!! Multiple tiles on position {0}", point.ToFancyString()));
        }
        _errorDict.Clear();
    }
}
