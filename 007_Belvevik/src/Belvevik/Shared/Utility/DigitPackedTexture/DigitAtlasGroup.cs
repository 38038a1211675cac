using System.Collections.Generic;

namespace Belvevik.Shared.Utility.DigitPackedTexture
{
    /// <summary>
    /// A named group of packed atlases, keyed by atlas key.
    /// </summary>
    public class DigitAtlasGroup
    {
        public DigitAtlasGroup(string name)
        {
            Name = name;
            AtlasMap = new Dictionary<string, DigitPackedAtlas>();
        }

        public string Name { get; private set; }

        public Dictionary<string, DigitPackedAtlas> AtlasMap { get; private set; }

        /// <summary>
        /// The first atlas (in dictionary order) whose images include the named one, or null.
        /// </summary>
        public DigitPackedAtlas GetAtlasWith(string imageName)
        {
            foreach (DigitPackedAtlas atlas in AtlasMap.Values)
            {
                if (atlas.ImageMap.ContainsKey(imageName))
                {
                    return atlas;
                }
            }

            return null;
        }
    }
}
