namespace Belvevik.Server.Api
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using Belvevik.Server.Core.Utils;

    /// <summary>
    /// Contains all of the <code>GSService</code> objects currently registered with the framework.
    /// Provides access to the services via <code>GetService()</code>
    /// </summary>
    public class GSServiceRegistry : IEnumerable<GSService>
    {
        private Dictionary<Type, GSService> _services;
        
        public GSServiceRegistry()
        {
            _services = new Dictionary<Type, GSService>();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal void RegisterService<T>(T service) where T : GSService
        {
            LogUtils.LogDebug("Service Controller: New service registered. Type={0}", typeof(T));
            // Keyed by T, not by the service's runtime type, so GetService finds it only when
            // asked with the same T. Registering again with that T replaces the old service.
            _services[typeof(T)] = service;
        }

        /// <summary>
        /// Returns the service of the given type that has been previously registered with the framework,
        /// or null if no such service was registered.
        /// </summary>
        public T GetService<T>() where T : GSService
        {
            if (_services.ContainsKey(typeof(T)))
            {
                return (T)_services[typeof(T)];
            }

            // On a miss the service is always null, so the warning is logged on every miss and the
            // caller receives null.
            T service = null as T;
            
            if (service == null)
            {
                LogUtils.LogWarning ("Service Type: {0} requested, no corresponding service found. Was it registered properly?", typeof(T));
            }

            return service;
        }

        /// <summary>
        /// Yields in dictionary order, which need not match registration order.
        /// </summary>
        public IEnumerator<GSService> GetEnumerator()
        {
            foreach (GSService service in _services.Values)
            {
                yield return service;
            }
        }
    }
}
