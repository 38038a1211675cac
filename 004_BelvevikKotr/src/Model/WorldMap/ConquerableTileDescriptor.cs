using System;

namespace Belvevik.Kotr.Model.WorldMap
{
    /// <summary>
    /// Typed view over a conquerable tile's raw data. The occupying commander's level and army
    /// points come from the occupation's metadata and read as 0 while the tile is free.
    /// </summary>
    public abstract class ConquerableTileDescriptor
    {
        protected ConquerableTileData _tileData;

        protected ConquerableTileDescriptor(ConquerableTileData data)
        {
            _tileData = data;
        }

        public int CommanderLevel
        {
            get { return GetMetaInt("cmd_lvl"); }
        }

        public int CommanderAp
        {
            get { return GetMetaInt("cmd_ap"); }
        }

        private int GetMetaInt(string key)
        {
            object value;
            if (_tileData.MetaData.TryGetValue(key, out value) && value != null)
            {
                return Convert.ToInt32(value);
            }
            return 0;
        }
    }
}
