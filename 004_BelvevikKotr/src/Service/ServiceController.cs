/*
 * Keeps one service object per id of type ServiceType and hands it back untyped.
 */
using System.Collections.Generic;

namespace Belvevik.Kotr.Service
{
    public class ServiceController<ServiceType>
    {
        private Dictionary<ServiceType, object> _serviceRegistry;

        public ServiceController()
        {
            this._serviceRegistry = new Dictionary<ServiceType, object>();
            
        }

        public void RegisterService(ServiceType id, object service) {
            // Dictionary.Add throws on an id that is already registered, so each id is registered
            // once.
            this._serviceRegistry.Add(id, service);
        }

        /// <summary>
        /// An unknown id yields null rather than an exception.
        /// </summary>
        public object GetService(ServiceType service) {
            if (this._serviceRegistry.ContainsKey(service)) {
                return this._serviceRegistry[service];
            }
            return null;
        }
    }
}
