#region Namespaces

using System;
using System.Collections.Generic;

#endregion

namespace Belvevik.Server.Api
{
    /// <summary>
    ///     This is a concrete implementation of ObjectPool for the GSModel class.
    ///     This is used to "recycle" models to avoid garbage collection, since the models
    ///     are continuously communicating with the server to define the state of the
    ///     game, and given that iOS (at the very least) does not support a compacting 
    ///     heap the performance of this system is enhanced by doing so.
    /// 
    ///     Also useful, once we implemented "model as a service" it will also be a
    ///     convenient way to share models that we receive from the server between various
    ///     components of the system via the GSModelRegistry.
    /// 
    ///     GSModels should be pulled from this and reset when sessions end and when server 
    ///     responses that contain models are processed.
    /// </summary>
    public class GSObjectPool<T>
    {
        #region Public Methods and Operators

        /// <summary>
        /// Items are queued first-in, first-out.
        /// </summary>
        public void PutObject(T item)
        {
            _objects.Enqueue(item);
        }

        #endregion

        #region Backing Fields

        /// <summary>
        /// _objects is never assigned in this class, so PutObject depends on it being set elsewhere
        /// before use.
        /// </summary>
        private Queue<T> _objects;
        private Func<T> _objectGenerator;

        #endregion
    }
}
