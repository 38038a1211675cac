using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Server.Api;
using Belvevik.Server.Core;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;

namespace Belvevik.Kotr.Service
{
    /// <summary>
    /// Sends scouts and keeps the scout reports in memory, newest first, using settings pushed
    /// through the StaticModel.
    /// </summary>
    public class ScoutingService : GSService
    {
        private Belvevik.Kotr.Api.IInfoService<Model.KingdomInfo> _kiSevice;

        public ScoutingService(ServerContext context)
            : base(context)
        {
            this.Reports = new List<ScoutReportData>();

            // For the ServerContext.Models dictionary, we want to make sure to pull the information we need (initialized from the server).
            // We decided to call this in the constructor instead of an initialization command because we don't need any user context to load this information.
            this.Models.RegisterModelListener<StaticModel>(HandleStaticModelUpdate);
            this.Models.RegisterModelListener<ScoutReportContainer>(HandleScoutReportsUpdate);
        }

        private List<ScoutReportData> Reports { get; set; }

        public int BaseScoutCost { get; set; }

        public float DetectionChance { get; set; }

        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="model">takes the GSModel</param>
        public void HandleStaticModelUpdate(GSModel model)
        {
            // Assumes the listener only ever delivers a StaticModel; any other type would throw a
            // null reference on the next line.
            var sm = model as StaticModel;
            this.BaseScoutCost = sm.ScoutConfig.BaseScoutCost;
            this.DetectionChance = sm.ScoutConfig.DetectionChance;

            this._kiSevice = this.Services.GetService<KingdomInfoService>();
        }

        /// <summary>
        /// The reports that get_scout_reports answers replace the kept ones, newest first.
        /// </summary>
        private void HandleScoutReportsUpdate(GSModel model)
        {
            this.Reports = ((ScoutReportContainer)model).Reports.ConvertAll(report => new ScoutReportData(this._kiSevice, report));
            this.Reports.Sort(new ScoutReportComparer());
        }

        public void SendScout(string targetUserId)
        {
            PostRequest scoutPostRequest = this.Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.SCOUT_SEND);
            var body = new JsonNode(JsonNode.Type.OBJECT);
            body.AddField("target_user_id", targetUserId);

            // In Game Server, scout level is equal to zero always
            body.AddField("scout_level", 0);
            scoutPostRequest.Body = body.print();

            // dispatch scout request
            this.Dispatcher.DispatchRequest(
                scoutPostRequest, 
                delegate(bool requestSuccessful)
                    {
                        if (requestSuccessful)
                        {
                            // after the scout request, take the volatile model at the scoutPostRequest uid and create a scout report from it. Then add it
                            // to the Report list.  Sort the list so it always returns most recent ones first.  
                            ScoutReport report = Models.PopVolatileModel<ScoutReport>(scoutPostRequest.Uid);
                            var mainData = new ScoutReportData(this._kiSevice, report);
                            this.Reports.Add(mainData);
                            // The whole list is sorted again on every add so that newest-first
                            // ordering always holds.
                            this.Reports.Sort(new ScoutReportComparer());

                            if (this.newReportCallback != null)
                            {
                                this.newReportCallback(mainData);
                            }
                        }
                        else
                        {
                            LogUtils.LogWarning("Scout Service: Request to scout player {0} failed.", targetUserId);
                        }
                    });
        }

        /// <summary>
        /// Use this method to calculate the cost of a scout, returns the target's level times the base scout cost.
        /// </summary>
        /// <returns></returns>
        public int GetScoutCost(KingdomInfo target)
        {
            // For example, a level 5 target with a base cost of 20 gives 100. There is no overflow
            // check.
            return target.Level * this.BaseScoutCost;
        }

        /// <summary>
        /// Returns the inverse of the detection chance.
        /// </summary>
        /// <returns>One divided by the detection chance.</returns>
        public float GetScoutDetectionChance()
        {
            // For example, 0.25 gives 4. A DetectionChance of 0 gives float infinity and does not
            // throw.
            return 1.0f / this.DetectionChance;
        }

        /// <summary>
        /// Returns the scout reports.
        /// </summary>
        /// <returns></returns>
        public List<ScoutReportData> GetScoutReports()
        {
            // The live list is returned, so changes made by callers affect the service's own list.
            return this.Reports;
        }

        /// <summary>
        /// Updates the scout reports.  
        /// </summary>
        public void LoadScoutReports()
        {
            PostRequest scoutReportRequest = this.Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.SCOUT_GET_REPORTS);
            scoutReportRequest.Body = string.Format("{{}}");
            this.Dispatcher.DispatchRequest(
                scoutReportRequest, 
                delegate(bool requestSuccessful)
                    {
                        if (!requestSuccessful)
                        {
                            LogUtils.LogWarning("Scout Service: Request to load scout reports failed.");
                        }
                    });
        }

        public void RegisterScoutReportListener(OnScoutReportReceived callback)
        {
            // Removing before adding keeps a callback from being registered twice.
            this.newReportCallback -= callback;
            this.newReportCallback += callback;
        }

        public void UnRegisterScoutReportListener(OnScoutReportReceived callback)
        {
            this.newReportCallback -= callback;
        }

        #region Private Members

        private OnScoutReportReceived newReportCallback;
        private OnScoutReportsUpdated allReportsCallback;

        #endregion
    }

    public class ScoutReportComparer : IComparer<ScoutReportData>
    {
        #region IComparer methods

        public ScoutReportComparer()
        {
        }

        public int Compare(ScoutReportData lhs, ScoutReportData rhs)
        {
            // Negating the comparison sorts by ScoutTime descending, so the newest reports come
            // first.
            return lhs.ScoutTime.CompareTo(rhs.ScoutTime) * -1;
        }

        #endregion
    }
}
