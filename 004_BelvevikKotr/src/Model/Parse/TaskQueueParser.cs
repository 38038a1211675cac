/*
 * Sorts the pending_tasks object into a TaskQueue. Each value is parsed by one shared
 * PendingTaskParser and filed under the queue type that its key's prefix names.
 */
using Belvevik.Server.Api;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Model.Parse
{
    public class TaskQueueParser : BaseModelParser
    {
        public TaskQueueParser(IDateTimeFactory dtf) : base(dtf) { }

        // API field key that should precisely match the incoming JSON field
        public override string Key { get { return "pending_tasks"; } }

        public override GSModel Parse(JsonNode inputJson)
        {
            var taskQueue = new TaskQueue();
            var taskParser = new PendingTaskParser();
            foreach (string idKey in inputJson.keys )
            {
                var task = (PendingTask)taskParser.Parse(inputJson[idKey]);
                // The key prefix before the first colon is parsed as an int and cast to the queue
                // type. For example, a key of "1:x" uses 1.
                var queueType = (QueueData.QueueType)int.Parse(idKey.Split(':')[0]);
                switch (queueType)
                {
                    case QueueData.QueueType.BUILDER:
                        taskQueue.Upgrades.Add(task);
                        break;
                    case QueueData.QueueType.RECRUITER:
                        taskQueue.Recruitment.Add(task);
                        // Recruiter tasks always go into Recruitment and are also copied into the
                        // military or worker list when the district is KEEP or CIVIC.
                        if (task.DistrictId == "KEEP")
                        {
                            taskQueue.MilitaryRecruitment.Add(task);
                        }
                        else if (task.DistrictId == "CIVIC")
                        {
                            taskQueue.WorkerRecruitment.Add(task);
                        }
                        break;
                    case QueueData.QueueType.RESEARCHER:
                        taskQueue.Research.Add(task);
                        break;
                    // Tasks whose key prefix maps to no handled queue type are dropped.
                    default:
                        break;
                }
            }
            
            return taskQueue;
        }

    }
}
