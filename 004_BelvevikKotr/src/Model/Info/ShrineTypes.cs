/*
 * Shrine kinds numbered from 0 in declaration order, including a tower and four wall directions.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Model.Info
{
    public enum ShrineTypes {
        FAITH,
        DAMNED,
        FIRE,
        HASTE,
        PROTECTION,
        STRENGTH,
        OPPRESSION,
        TOWER,
        NW_WALL, 
        NE_WALL,
        SW_WALL,
        SE_WALL
    }
}
