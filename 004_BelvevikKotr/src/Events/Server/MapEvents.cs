/*
 * Carries world-map changes from internal code to subscribers: updated or removed tile lists, grid
 * and map-info loading, map-info failures with a GSError, and kingdom and province moves. Each
 * public event is backed by a private static delegate field whose add accessor strips the handler
 * before re-adding it, so repeated subscription yields one registration. Fields start as empty
 * lambdas, which lets every Trigger method invoke its field directly. Handlers run synchronously
 * in subscription order, and a throwing handler stops the rest.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Events.Server
{
    /// <summary>
    /// Events related to the world map.
    /// </summary>
    public class MapEvents
    {
        #region Server Events

        /// <summary>
        /// Updated tiles arrive as Tile objects, while removed tiles are identified only by
        /// MapPoint positions. A removal handler therefore gets positions, not tile contents.
        /// </summary>
        public delegate void DynamicTilesUpdatedEvent(List<Tile> updatedTiles);

        public delegate void StaticTilesUpdatedEvent(List<Tile> updatedTiles);

        public delegate void DynamicTilesRemovedEvent(List<MapPoint> removedTiles);

        /// <summary>
        /// The failure event hands handlers the same GSError object the trigger's caller supplied.
        /// </summary>
        public delegate void MapInfoFailedEvent(GSError error);


        /// <summary>
        /// If handler H is already present, adding H again first removes it and then appends it. H
        /// still fires once per trigger, but it moves to the end of the order.
        /// </summary>
        public static event DynamicTilesUpdatedEvent OnDynamicTilesUpdated
        {
            add
            {
                OnDynamicTilesUpdatedDelegate -= value;
                OnDynamicTilesUpdatedDelegate += value;
            }

            // Removing a handler that is absent leaves the field as it was. The initial lambda
            // cannot be removed through this accessor, because callers never hold that instance.
            remove
            {
                OnDynamicTilesUpdatedDelegate -= value;
            }
        }

        public static event DynamicTilesRemovedEvent OnDynamicTilesRemoved
        {
            add
            {
                OnDynamicTilesRemovedDelegate -= value;
                OnDynamicTilesRemovedDelegate += value;
            }

            remove
            {
                OnDynamicTilesRemovedDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnGridLoaded
        {
            add
            {
                GridLoadedDelegate -= value;
                GridLoadedDelegate += value;
            }

            remove
            {
                GridLoadedDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnMapInfoReceived
        {
            add
            {
                MapInfoReceivedDelegate -= value;
                MapInfoReceivedDelegate += value;
            }

            remove
            {
                MapInfoReceivedDelegate -= value;
            }
        }

        public static event MapInfoFailedEvent OnMapInfoFailed
        {
            add
            {
                MapInfoFailedDelegate -= value;
                MapInfoFailedDelegate += value;
            }

            remove
            {
                MapInfoFailedDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnMovedUpProvince
        {
            add
            {
                MovedUpProvinceDelegate -= value;
                MovedUpProvinceDelegate += value;
            }

            remove
            {
                MovedUpProvinceDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnKingdomMoved
        {
            add
            {
                KingdomMovedDelegate -= value;
                KingdomMovedDelegate += value;
            }

            remove
            {
                KingdomMovedDelegate -= value;
            }
        }

        public static event GameEvents.VoidEvent OnStaticMapUpdated
        {
            add
            {
                StaticMapUpdatedDelegate -= value;
                StaticMapUpdatedDelegate += value;
            }

            remove
            {
                StaticMapUpdatedDelegate -= value;
            }
        }

        /// <summary>
        /// The same List reference reaches each handler, so changes made by one handler are seen by
        /// later ones. A null list is passed on without a check.
        /// </summary>
        internal static void TriggerDynamicTilesUpdated(List<Tile> updatedTiles)
        {
            OnDynamicTilesUpdatedDelegate(updatedTiles);
        }

        internal static void TriggerStaticTilesUpdated(List<Tile> updatedTiles)
        {
            OnStaticTilesUpdatedDelegate(updatedTiles);
        }

        internal static void TriggerDynamicTilesRemoved(List<MapPoint> removedTiles)
        {
            OnDynamicTilesRemovedDelegate(removedTiles);
        }

        /// <summary>
        /// Parameterless map events pass no data, so a handler can tell only which event fired, not
        /// what changed.
        /// </summary>
        internal static void TriggerGridLoaded()
        {
            GridLoadedDelegate();
        }

        internal static void TriggerMapInfoReceived()
        {
            MapInfoReceivedDelegate();
        }

        /// <summary>
        /// Any GSError, including null, is forwarded as given.
        /// </summary>
        internal static void TriggerMapInfoFailed(GSError error)
        {
            MapInfoFailedDelegate(error);
        }

        internal static void TriggerMovedUpProvince()
        {
            MovedUpProvinceDelegate();
        }

        internal static void TriggerKingdomMoved()
        {
            KingdomMovedDelegate();
        }

        internal static void TriggerPublicPathsUpdated()
        {
            PublicPathsUpdatedDelegate();
        }

        internal static void TriggerStaticMapUpdated()
        {
            StaticMapUpdatedDelegate();
        }

        /// <summary>
        /// Each field's lambda matches its delegate's parameter count, because even a no-op has to
        /// fit the declared signature.
        /// </summary>
        private static DynamicTilesUpdatedEvent OnDynamicTilesUpdatedDelegate = a => { };

        private static StaticTilesUpdatedEvent OnStaticTilesUpdatedDelegate = a => { };

        private static DynamicTilesRemovedEvent OnDynamicTilesRemovedDelegate = a => { };

        private static GameEvents.VoidEvent GridLoadedDelegate = () => { };

        private static GameEvents.VoidEvent MapInfoReceivedDelegate = () => { };

        private static MapInfoFailedEvent MapInfoFailedDelegate = a => { };

        private static GameEvents.VoidEvent MovedUpProvinceDelegate = () => { };

        private static GameEvents.VoidEvent KingdomMovedDelegate = () => { };

        private static GameEvents.VoidEvent PublicPathsUpdatedDelegate = () => { };

        private static GameEvents.VoidEvent StaticMapUpdatedDelegate = () => { };

        #endregion
    }
}
