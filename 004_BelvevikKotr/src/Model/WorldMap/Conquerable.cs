/*
 * ConquerableType starts at 1, so its zero default names no member, while tile state starts at 0.
 */
using Belvevik.Kotr.Model.Items;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Model.WorldMap
{
    public enum ConquerableType { Resource = 1, Shrine, RealmTowerDefence, RealmTower}
    public enum ConquerableTileState { UNOCCUPIED = 0, OCCUPIEDBYME, OCCUPIEDOTHER }
}
