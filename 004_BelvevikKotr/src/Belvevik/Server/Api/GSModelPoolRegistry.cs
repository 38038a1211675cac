/*
 * Maps each model runtime type to an object pool and hands returned models back to the pool for
 * their exact type.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using Belvevik.Server.System;
using UnityEngine;

#endregion

namespace Belvevik.Server.Api
{
    public class GSModelPoolRegistry
    {
        #region Constructors/Initialization/Cleanup

        public GSModelPoolRegistry()
        {
            _pools = new Dictionary<Type, GSObjectPool<GSModel>>();
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// A model whose exact type has no pool is ignored. Otherwise Reset clears its runtime
        /// state before the model is queued for reuse.
        /// </summary>
        public void ReturnBack(GSModel obj)
        {
            if (_pools.ContainsKey(obj.GetType()))
            {
                GSObjectPool<GSModel> pool = _pools[obj.GetType()];
                obj.Reset();
                pool.PutObject(obj);
            }
        }

        #endregion

        #region Backing Fields

        private Dictionary<Type, GSObjectPool<GSModel>> _pools;

        #endregion
    }
}
