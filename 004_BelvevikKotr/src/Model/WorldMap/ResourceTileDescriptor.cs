/*
 * Reads a resource tile's numbers from its tile data and estimates how much has been gathered so
 * far. The constructor converts the count, res, rate and level entries, and reads the collectable
 * metadata only when the tile has an active time. CollectedAmount grows with the hours since that
 * active time. It is scaled by a gathering speed buff when the tile is OCCUPIEDBYME and capped by
 * both Count and CollectableAmount.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Service;
using System.Collections.Generic;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model.WorldMap
{
    public class ResourceTileDescriptor : ConquerableTileDescriptor
    {
        public ResourceTileDescriptor(ConquerableTileData data)
            : base(data)
        {
            // Each value goes through Convert.ToInt32, so numeric strings are accepted and a
            // double rounds to the nearest integer, with ties going to even.
            Count = Convert.ToInt32(data.TileData["count"]);
            Resource = (ResourceTypes)Convert.ToInt32(data.TileData["res"]);
            Rate = Convert.ToInt32(data.TileData["rate"]);
            Level = Convert.ToInt32(data.TileData["level"]);
            // DateTime.MinValue marks a tile with no active time; collectable is then not read and
            // CollectableAmount stays 0.
            if (_tileData.ActiveTime != DateTime.MinValue)
            {
                CollectableAmount = Convert.ToInt32(data.MetaData["collectable"]);
            }
        }

        public int Count { get; private set; }
        public int Level { get; private set; }
        public ResourceTypes Resource { get; private set; }
        public int Rate { get; private set; }
        public int CollectableAmount { get; private set; }

        public int CollectedAmount
        {
            get
            {
                // The same marker means nothing has been gathered yet.
                if (_tileData.ActiveTime == DateTime.MinValue)
                    return 0;

                DateTime now = Context.KotrContext.Instance.DateTimeFactory.UtcNow;
                TimeSpan duration = now - DateTimeUtils.ServerToLocalTime(_tileData.ActiveTime);
                // The elapsed span becomes fractional hours, so 90 minutes gives 1.5.
                float hours = (float)TimeSpan.FromMilliseconds(duration.TotalMilliseconds).TotalHours;

                // apply speed buff
                double speedBuff = 1;
                // Only tiles in the OCCUPIEDBYME state get a buff: the factor 1 plus the buff
                // service's gathering value for the tile's commander in the CRT_BATTLE situation.
                if (_tileData.State == ConquerableTileState.OCCUPIEDBYME)
                {
                    BuffService buffService = KotrContext.Instance.ServerContext.Api.Services.GetService<BuffService>();
                    List<BuffSituations> situations = new List<BuffSituations>();
                    situations.Add(BuffSituations.CRT_BATTLE);
                    speedBuff += buffService.GetGatheringSpeedBuff(_tileData.CommanderId, situations);
                }

                // With Rate 100, 1.5 hours and a 0.2 buff this is 100 × 1.5 × 1.2 = 180; the cast
                // truncates any fraction.
                int collected = (int)(Rate * hours * speedBuff);

                // With Count 150 and CollectableAmount 200, the 180 above is capped to 150.
                return Math.Min(Count, Math.Min(collected, CollectableAmount));
            }
        }
    }
}
