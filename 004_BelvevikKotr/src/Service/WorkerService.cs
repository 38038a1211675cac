/*
 * Caches server data: listeners registered in the constructor keep the latest Districts model, and
 * each StaticModel update replaces both WorkerSpec and Config from that same model. The properties
 * stay null until their first update arrives.
 */
using Belvevik.Server.Core;
using Belvevik.Server.Api;
using Belvevik.Server.Network;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Events.Server;

namespace Belvevik.Kotr.Service
{
    public class WorkerService : GSService
    {
        Districts Districts { set; get; }
        WorkerSpec WorkerSpec { set; get; }
        Config Config { set; get; }

        public WorkerService(ServerContext context)
            : base(context)
        {
            Models.RegisterModelListener<Districts>(HandleDistrictsUpdate);
            Models.RegisterModelListener<StaticModel>(HandleStaticModelUpdate);
        }

        private void HandleDistrictsUpdate(GSModel model)
        {
            Districts = model as Districts;
        }

        private void HandleStaticModelUpdate(GSModel model)
        {
            StaticModel staticModel = model as StaticModel;
            WorkerSpec = staticModel.WorkerSpec;
            Config = staticModel.Config;
        }
    }
}
