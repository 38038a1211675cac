/*
 * Snapshot of one pending task. Remaining time, progress and gold completion cost are derived from
 * its start time, duration and the context clock on every read.
 */
using System;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Core.Utils;

namespace Belvevik.Kotr.Model
{
    public class QueueItem
    {
        private long _duration;
        private float _goldTimeRatio;

        public QueueItem(PendingTask task, float goldTimeRatio)
        {
            ItemCount = task.ItemCount;
            TaskId = task.TaskId;
            ItemId = task.ItemId;
            ItemType = task.Itemtype;
            _goldTimeRatio = goldTimeRatio;
            StartTimeServer = task.StartTimeServer;
            _duration = task.Duration;
            DistrictId = task.DistrictId;
        }

        public DateTime StartTimeServer { get; private set; }

        public DateTime StartTimeLocal => DateTimeUtils.ServerToLocalTime(StartTimeServer);

        public int TaskId { get; private set; }

        public int ItemId { get; private set; }

        public int ItemType { get; private set; }

        public string DistrictId { get; internal set; }

        public string StringIdentifier { get; internal set; }

        public long TimeRemaining
        {
            get
            {
                // The end time is the local start plus the duration in seconds. The result is in
                // milliseconds and is clamped at zero once the task has finished.
                var timeRemaining = StartTimeLocal + TimeSpan.FromSeconds(_duration) - KotrContext.Instance.DateTimeFactory.UtcNow;
                return (long)Math.Max(0d, timeRemaining.TotalMilliseconds);
            }
        }

        public float Progress
        {
            get
            {
                var timeRemaining = StartTimeLocal + TimeSpan.FromSeconds(_duration) - KotrContext.Instance.DateTimeFactory.UtcNow;
                if(timeRemaining.Ticks > 0)
                {
                    // Remaining seconds over duration gives the unfinished share. With 25 s left
                    // of 100, that share is 0.25, so Progress is 0.75. A start in the future is
                    // capped at 1, which gives 0.
                    var progress = (float)Math.Min(1.0, timeRemaining.TotalMilliseconds / 1000 / _duration);
                    return 1f - progress;
                }

                return 1f;
            }
        }

        public int ItemCount { get; private set; }

        /// <summary>
        /// Remaining milliseconds are rounded to whole seconds before pricing with the item's rate,
        /// so 12400 becomes 12.
        /// </summary>
        public int GoldCompletionCost => Utils.GetSpeedupCost((int)Math.Round(TimeRemaining/1000f), _goldTimeRatio);
    }
}
