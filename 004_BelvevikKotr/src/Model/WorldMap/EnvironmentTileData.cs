namespace Belvevik.Kotr.Model.WorldMap
{
    /// <summary>
    /// Scenery of an environment tile: its type id and the variation of that type that is drawn.
    /// </summary>
    public class EnvironmentTileData
    {
        public EnvironmentTileData(string typeId, int rotation, string variation)
        {
            TypeId = typeId;
            Rotation = rotation;
            Variation = variation;
        }

        public string TypeId { get; private set; }

        public int Rotation { get; private set; }

        public string Variation { get; private set; }
    }
}
