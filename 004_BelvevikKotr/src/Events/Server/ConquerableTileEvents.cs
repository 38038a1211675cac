/*
 * Lets internal code announce that realm or alliance tile lists have loaded, and passes the list
 * to every subscriber registered through the two events. Subscription uses the same
 * remove-then-add pattern, so a handler registered twice still runs once per load.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;

namespace Belvevik.Kotr.Events.Server
{
    /// <summary>
    /// Events related to the conquerable tiles.
    /// </summary>
    public class ConquerableTileEvents
    {
        #region Server Events

        public delegate void RealmTilesLoadedEvent(List<Tile> realmTiles);

        public delegate void AllianceTilesLoadedEvent(List<Tile> allianceTiles);

        public static event RealmTilesLoadedEvent OnRealmTilesLoaded
        {
            add
            {
                OnRealmTilesLoadedDelegate -= value;
                OnRealmTilesLoadedDelegate += value;
            }

            remove
            {
                OnRealmTilesLoadedDelegate -= value;
            }
        }

        public static event AllianceTilesLoadedEvent OnAllianceTilesLoaded
        {
            add
            {
                OnAllianceTilesLoadedDelegate -= value;
                OnAllianceTilesLoadedDelegate += value;
            }

            remove
            {
                OnAllianceTilesLoadedDelegate -= value;
            }
        }

        /// <summary>
        /// Every handler receives the same List instance, so a change one handler makes to it is
        /// visible to the handlers that run after it. A null list is passed on unchanged.
        /// </summary>
        internal static void TriggerRealmTilesLoaded(List<Tile> realmTiles)
        {
            OnRealmTilesLoadedDelegate(realmTiles);
        }

        internal static void TriggerAllianceTilesLoaded(List<Tile> allianceTiles)
        {
            OnAllianceTilesLoadedDelegate(allianceTiles);
        }

        private static RealmTilesLoadedEvent OnRealmTilesLoadedDelegate = a => { };

        private static AllianceTilesLoadedEvent OnAllianceTilesLoadedDelegate = a => { };
        #endregion
    }
}
