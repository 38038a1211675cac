using System.Collections.Generic;
using Belvevik.Server.Api;

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// The player's pending tasks by queue, as TaskQueueParser sorts them from "pending_tasks".
    /// Recruitment holds every recruiting task; MilitaryRecruitment and WorkerRecruitment hold
    /// those of the KEEP and the CIVIC district as well.
    /// </summary>
    public class TaskQueue : GSModel
    {
        public TaskQueue()
        {
            Upgrades = new List<PendingTask>();
            Recruitment = new List<PendingTask>();
            MilitaryRecruitment = new List<PendingTask>();
            WorkerRecruitment = new List<PendingTask>();
            Research = new List<PendingTask>();
        }

        internal override ModelAction Action
        {
            get { return ModelAction.STORE_AND_NOTIFY; }
        }

        public List<PendingTask> Upgrades { get; private set; }

        public List<PendingTask> Recruitment { get; private set; }

        public List<PendingTask> MilitaryRecruitment { get; private set; }

        public List<PendingTask> WorkerRecruitment { get; private set; }

        public List<PendingTask> Research { get; private set; }

        /// <summary>
        /// The building tasks running in the given district.
        /// </summary>
        public List<PendingTask> GetDistrictUpgrades(string districtId)
        {
            return Upgrades.FindAll(task => task.DistrictId == districtId);
        }

        public bool IsUpgrading(string districtId)
        {
            return GetDistrictUpgrades(districtId).Count > 0;
        }

        /// <summary>
        /// The building task for the given upgrade id, or null when that upgrade is not building.
        /// </summary>
        public PendingTask GetUpgradeTask(int upgradeId)
        {
            return Upgrades.Find(task => task.ItemId == upgradeId);
        }

        internal override void Reset()
        {
        }
    }
}
