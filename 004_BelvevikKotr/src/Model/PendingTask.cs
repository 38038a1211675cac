using System;
using Belvevik.Kotr.Context;
using Belvevik.Server.Api;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// A task in one of the player's queues (building, recruiting or research). As a model of its
    /// own it is the task a collect or speed-up request completed, kept in the volatile store under
    /// the request's Uid.
    /// </summary>
    public class PendingTask : GSModel
    {
        internal override ModelAction Action
        {
            get { return ModelAction.VOLATILE; }
        }

        public int TaskId { get; internal set; }

        public int ItemId { get; internal set; }

        /// <summary>
        /// For research, 1 is unit equipment and 2 a commander item.
        /// </summary>
        public int Itemtype { get; internal set; }

        public int ItemCount { get; internal set; }

        public string DistrictId { get; internal set; }

        /// <summary>
        /// Length of the task in seconds.
        /// </summary>
        public int Duration { get; internal set; }

        public DateTime StartTimeServer { get; internal set; }

        public DateTime StartTimeLocal
        {
            get { return DateTimeUtils.ServerToLocalTime(StartTimeServer); }
        }

        /// <summary>
        /// Milliseconds until the task is done, never below 0.
        /// </summary>
        public long RemainingTime
        {
            get
            {
                TimeSpan remaining = StartTimeLocal + TimeSpan.FromSeconds(Duration) - KotrContext.Instance.DateTimeFactory.UtcNow;
                return (long)Math.Max(0d, remaining.TotalMilliseconds);
            }
        }

        /// <summary>
        /// Share of the task still to run, from 1 at the start to 0 when it is done; a task of no
        /// length counts as done.
        /// </summary>
        public float Progress
        {
            get
            {
                if (Duration <= 0)
                {
                    return 0f;
                }
                return (float)Math.Min(1.0, RemainingTime / (Duration * 1000.0));
            }
        }

        /// <summary>
        /// Share of the task already done, from 0 to 1.
        /// </summary>
        public float PercentComplete
        {
            get { return 1f - Progress; }
        }

        internal override void Reset()
        {
        }
    }
}
