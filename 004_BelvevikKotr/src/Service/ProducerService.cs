/*
 * Caches one Producer per district id and keeps each one bound to the latest Districts model.
 * Every district update re-binds all cached producers to their districts and to the configured
 * items-per-hour value. GetProducer creates and caches a producer on first request, so a Districts
 * model must have arrived before it is called.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Server.Api;
using Belvevik.Server.Core;

namespace Belvevik.Kotr.Service
{
    public class ProducerService : GSService
    {
        internal Dictionary<string, Producer> ProducerInstances { get; private set; }
        internal Model.Districts Districts { get; private set; }

        float ItemsPerHour { get; set; }

        public ProducerService(ServerContext ctx) : base(ctx)
        {
            ProducerInstances = new Dictionary<string, Producer>();
            Models.RegisterModelListener<Model.Districts>(HandleDistrictUpdate);
        }

        public void HandleDistrictUpdate(GSModel model)
        {
            // The new model is stored before re-binding so that GetDistrict reads current data.
            Districts = model as Model.Districts;
            ItemsPerHour = Models.FetchModel<StaticModel>().Config.ItemsPerHour;
            foreach (KeyValuePair<string, Producer> p in ProducerInstances)
            {
                p.Value.Update(GetDistrict(p.Key), ItemsPerHour);
            }
        }

        public Producer GetProducer(string producerId)
        {
            // The first request creates the producer; later calls return the same instance, which
            // HandleDistrictUpdate keeps current.
            if (ProducerInstances.ContainsKey(producerId))
            {
                return ProducerInstances[producerId];
            }
            else
            {
                Producer newProducer = new Producer();
                newProducer.Update(GetDistrict(producerId), ItemsPerHour);
                ProducerInstances[producerId] = newProducer;
                return ProducerInstances[producerId];
            }
        }

        private ContinuousProducer GetDistrict(string producerId)
        {
            // The cast assumes the id names a continuous producer district; any other non-null
            // district kind throws InvalidCastException.
            return (ContinuousProducer) Districts.getDistrict(producerId);
        }
    }
}
