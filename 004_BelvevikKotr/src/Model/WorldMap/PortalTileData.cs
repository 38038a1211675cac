namespace Belvevik.Kotr.Model.WorldMap
{
    /// <summary>
    /// Has no fields; a portal's target region follows from the tile's position on the region
    /// edge (see RealmData.GetPortalTarget).
    /// </summary>
    public class PortalTileData
    {
    }
}
