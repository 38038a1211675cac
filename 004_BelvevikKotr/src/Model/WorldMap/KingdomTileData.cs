namespace Belvevik.Kotr.Model.WorldMap
{
    /// <summary>
    /// The kingdom standing on a tile, given by its owner's user id.
    /// </summary>
    public class KingdomTileData
    {
        public KingdomTileData(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; private set; }
    }
}
