
/*
 * Empty type that Tile holds in an internal property with a private getter.
 */
namespace Belvevik.Kotr.Model.WorldMap
{
    public class SpawnTileData
    {
    }
}
