/*
 * Builds a PendingTask from one task JSON object, reading each field with GetField. start_time is
 * parsed with the DateTimeFactory held by the KotrContext singleton, not an injected factory, and
 * the Key string is "completed_task".
 */
using Belvevik.Server.Api;
using Belvevik.Kotr.Model;
using System;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model.Parse
{
    public class PendingTaskParser : GSParser<GSModel>
    {
        public string Key
        {
            get
            {
                return "completed_task";
            }
        }

        public GSModel Parse(JsonNode json)
        {
            DateTime datetime = KotrContext.Instance.DateTimeFactory.Parse(json.GetField("start_time").str);
            return new PendingTask()
            {
                TaskId = json.GetField("task_id").i,
                ItemId = json.GetField("item_id").i,
                Itemtype = json.GetField("item_type").i,
                ItemCount = json.GetField("item_count").i,
                DistrictId = json.GetField("district_name").str,
                Duration = json.GetField("duration").i,
                StartTimeServer = datetime,

                
            };
        }
    }
}
