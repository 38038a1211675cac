/*
 * Settings for one item: an item reference, four boolean flags, a version string and a sprite-name
 * prefix.
 */
using Belvevik.Kotr.Model.Items;

namespace Belvevik.Kotr.Crafting
{
    public class CraftItemConfig
    {
        public ItemInfo item;
        public bool noBG;
        public bool grayScale;
        public bool hiRes;
        public bool hasPip;
        public string version = "1";
        public string materialSpriteName = "crafting_material_";
    }
}
