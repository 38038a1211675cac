using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model.WorldMap
{
    /// <summary>
    /// Server state of a conquerable (resource, shrine or realm tower) tile. TileData holds the
    /// fixed values of the tile kind and MetaData the values of the current occupation; both keep
    /// the raw JSON values, which the descriptors convert.
    /// </summary>
    public class ConquerableTileData
    {
        private ConquerableTileDescriptor _descriptor;

        public ConquerableTileData()
        {
            TileData = new Dictionary<string, object>();
            MetaData = new Dictionary<string, object>();
            ActiveTime = DateTime.MinValue;
        }

        public ConquerableType Type { get; internal set; }

        public ConquerableTileState State { get; internal set; }

        /// <summary>
        /// The occupying player, or null when the tile is free.
        /// </summary>
        public string UserId { get; internal set; }

        /// <summary>
        /// The occupying commander, or -1 when the tile is free.
        /// </summary>
        public int CommanderId { get; internal set; }

        /// <summary>
        /// Server time the current occupation started; DateTime.MinValue when nobody holds the tile.
        /// </summary>
        public DateTime ActiveTime { get; internal set; }

        public Dictionary<string, object> TileData { get; private set; }

        public Dictionary<string, object> MetaData { get; private set; }

        public bool IsOccupied
        {
            get { return State != ConquerableTileState.UNOCCUPIED; }
        }

        /// <summary>
        /// Milliseconds the tile has been held, 0 when nobody holds it.
        /// </summary>
        public long OccupyDuration
        {
            get
            {
                if (ActiveTime == DateTime.MinValue)
                {
                    return 0;
                }
                TimeSpan held = KotrContext.Instance.DateTimeFactory.UtcNow - DateTimeUtils.ServerToLocalTime(ActiveTime);
                return (long)Math.Max(0, held.TotalMilliseconds);
            }
        }

        /// <summary>
        /// The descriptor is built on first use: resource tiles get a ResourceTileDescriptor and
        /// every other kind a ShrineTileDescriptor. Asking for the other kind throws an
        /// InvalidCastException.
        /// </summary>
        public T GetConquerableTileDescriptor<T>() where T : ConquerableTileDescriptor
        {
            if (_descriptor == null)
            {
                if (Type == ConquerableType.Resource)
                {
                    _descriptor = new ResourceTileDescriptor(this);
                }
                else
                {
                    _descriptor = new ShrineTileDescriptor(this);
                }
            }
            return (T)_descriptor;
        }
    }
}
