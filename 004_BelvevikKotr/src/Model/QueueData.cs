/*
 * Builds sorted snapshots of the recruit, research and build queues from pending tasks, together
 * with the kingdom's current and maximum slot counts. Each queue item carries its own speedup rate
 * from SpeedupConfig, and build items are also labelled through DistrictService. Slot costs come
 * from one shared list indexed by the current slot count. Recruiters, researchers and builders
 * therefore price their next slot from the same table.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
    public class QueueData
    {
        /// <summary>
        /// Copied from the config at construction and read by the three GetNext*Cost methods.
        /// </summary>
        private List<int> _queueSlotCosts;

        public QueueData(Kingdom kingdom, TaskQueue pendingTasks, Config gameConfig)
        {
            NumResearchers = kingdom.NumResearchers;
            NumBuilders = kingdom.NumBuilders;
            NumRecruiters = kingdom.NumRecruiters;

            MaxRecruiters = gameConfig.MaxRecruiters;
            MaxResearchers = gameConfig.MaxResearchers;
            MaxBuilders = gameConfig.MaxBuilders;

            _queueSlotCosts = gameConfig.QueueSlotCosts;

            RecruiterQueue = BuildRecruitQueue(pendingTasks, gameConfig.SpeedupConfig);
            ResearcherQueue = BuildResearchQueue(pendingTasks, gameConfig.SpeedupConfig);
            BuilderQueue = BuildBuildQueue(pendingTasks, gameConfig.SpeedupConfig);

            // Sorting reads TimeRemaining from the clock at this moment. The order therefore
            // reflects construction time and does not change as time passes.
            RecruiterQueue.Sort(new QueueItemComparer());
            BuilderQueue.Sort(new QueueItemComparer());
            ResearcherQueue.Sort(new QueueItemComparer());
        }

        public List<QueueItem> BuilderQueue { get; private set; }

        public List<QueueItem> RecruiterQueue { get; private set; }

        public List<QueueItem> ResearcherQueue { get; private set; }

        public int NumResearchers { get; private set; }

        public int NumBuilders { get; private set; }

        public int NumRecruiters { get; private set; }

        public int MaxBuilders { get; private set; }

        public int MaxResearchers { get; private set; }

        public int MaxRecruiters { get; private set; }

        public bool CanAddResearchers => NumResearchers < MaxResearchers;

        public bool CanAddBuilders => NumBuilders < MaxBuilders;

        public bool CanAddRecruiters => NumRecruiters < MaxRecruiters;

        /// <summary>
        /// Returns the TaskId of the first research item with this ItemId, or -1 when none matches.
        /// </summary>
        public int GetResearchTaskById(int itemId)
        {
            foreach(QueueItem item in ResearcherQueue)
            {
                if(item.ItemId == itemId)
                {
                    return item.TaskId;
                }
            }
            return -1;
        }

        public int GetBuildTaskById(int itemId)
        {
            foreach (QueueItem item in BuilderQueue)
            {
                if (item.ItemId == itemId)
                {
                    return item.TaskId;
                }
            }
            return -1;
        }

        /// <summary>
        /// The current count is the index of the next slot. With 2 recruiters the cost is element
        /// 2, which is the third slot's price. Throws InvalidOperationException once the count has
        /// reached MaxRecruiters.
        /// </summary>
        public int GetNextRecruiterCost()
        {
            if(CanAddRecruiters)
            {
                return _queueSlotCosts[NumRecruiters];
            }

            throw new InvalidOperationException("Cannot get cost for next recruiter, max recrutiers already reached");
        }

        public int GetNextResearcherCost()
        {
            if(CanAddResearchers)
            {
                return _queueSlotCosts[NumResearchers];
            }

            throw new InvalidOperationException("Cannot get cost for next researcher, max researchers already reached");
        }

        public int GetNextBuilderCost()
        {
            if (CanAddBuilders)
            {
                return _queueSlotCosts[NumBuilders];
            }

            throw new InvalidOperationException("Cannot get cost for next builder, max builders already reached");
        }

        #region Private Methods

        /// <summary>
        /// Research items use the equipment speedup rate, recruit items the spawn rate, and build
        /// items the tier 1 upgrade rate.
        /// </summary>
        private List<QueueItem> BuildResearchQueue(TaskQueue queue, SpeedupConfig speedupConfig)
        {
            var researchQueue = new List<QueueItem>();

            foreach (PendingTask task in queue.Research)
            {
                researchQueue.Add(new QueueItem(task, speedupConfig.EquipmentCost));
            }

            return researchQueue;
        }

        private List<QueueItem> BuildRecruitQueue(TaskQueue queue, SpeedupConfig speedupConfig)
        {
            var recruitQueue = new List<QueueItem>();

            foreach (PendingTask task in queue.Recruitment)
            {
                recruitQueue.Add(new QueueItem(task, speedupConfig.SpawnCost));
            }

            return recruitQueue;
        }

        private List<QueueItem> BuildBuildQueue(TaskQueue queue, SpeedupConfig speedupConfig)
        {
            var buildQueue = new List<QueueItem>();

            foreach (PendingTask task in queue.Upgrades)
            {
                QueueItem item = new QueueItem(task, speedupConfig.Tier1UpgradeCost);

                // The service is looked up for each task, and its upgrade name becomes the item's
                // StringIdentifier.
                DistrictService district = KotrContext.Instance.ServerContext.Api.Services.GetService<DistrictService>();
                
                item.StringIdentifier = district.GetUpgradeName(task.DistrictId, task.ItemId);

                buildQueue.Add(item);
            }
            return buildQueue;
        }
        #endregion

        private class QueueItemComparer : IComparer<QueueItem>
        {
            /// <summary>
            /// Items with time left are ordered by fewest milliseconds remaining. For example, 3000
            /// against 5000 gives -2000, so x sorts first. When both are finished, the earlier
            /// local start time comes first, and equal start times return 1.
            /// </summary>
            public int Compare(QueueItem x, QueueItem y)
            {
                if(x.TimeRemaining == y.TimeRemaining && x.TimeRemaining == 0)
                {
                    return x.StartTimeLocal < y.StartTimeLocal ? -1 : 1;
                }
                return (int)(x.TimeRemaining - y.TimeRemaining);
            }
        }

        /// <summary>
        /// Numbered from 1: RECRUITER is 1, RESEARCHER 2 and BUILDER 3.
        /// </summary>
        public enum QueueType
        {
            RECRUITER = 1,
            RESEARCHER,
            BUILDER
        }
    }
}
