/*
 * Keeps the latest model of each runtime type, lists of listeners keyed by model type, and a
 * string-keyed store of volatile models that can be taken out only once. Storing and notifying are
 * separate calls: PutModel only replaces the stored model, and listeners run only when NotifyModel
 * is called, so a caller that wants both must call both.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using Belvevik.Server.Core.Utils;

#endregion

namespace Belvevik.Server.Api
{
	
	public class GSModelRegistry
	{
        #region Enums and Delegates

        internal delegate void GSModelReceived(GSModel model);
        #endregion

        #region Constructors/Initialization/Cleanup

        internal GSModelRegistry()
        {
            _objects = new Dictionary<Type, GSModel>();
            _objectListeners = new Dictionary<Type, List<GSModelReceived>>();
            _volatileStore = new Dictionary<string, GSModel>();
        }

        #endregion

        #region Public Methods and Operators
        /// <summary>
        /// Returns the model previously stored under the same runtime type, or null, so the caller
        /// can decide what to do with the replaced instance.
        /// </summary>
        internal T PutModel<T>(T model) where T : GSModel
		{
            LogUtils.LogDebug("Model Container: Storing model {0}, checking for existing model first.", model.ToString());

            T oldModel = null;

            if (_objects.ContainsKey(model.GetType()))
            {
                LogUtils.LogDebug("Model Container: Pre existing model found.");
                oldModel = (T)_objects[model.GetType()];
            }
            
            if (oldModel != null)
            {
                LogUtils.LogDebug("Model Container: Replacing old model.");
            }

			// Keyed by exact runtime type, so a derived model class gets its own slot rather than
			// replacing its base type's model.
			_objects[model.GetType()] = model;
			
			return oldModel;
		}

		/// <summary>
		/// Looks up listeners by the model's exact runtime type and calls them in registration
		/// order; a model with no registered listeners is ignored.
		/// </summary>
		internal void NotifyModel(GSModel model)
		{
			if (_objectListeners.ContainsKey(model.GetType()))
			{
                foreach (GSModelReceived modelReceived in _objectListeners[model.GetType()])
				{
					modelReceived.Invoke(model);
				}
			}
		}

        /// <summary>
        /// Adding the same listener twice makes it run twice per notification, and this class
        /// offers no way to remove a listener.
        /// </summary>
        internal void RegisterModelListener<T>(GSModelReceived listener) where T:GSModel
        {
            if (!_objectListeners.ContainsKey(typeof(T)))
            {
                _objectListeners[typeof (T)] = new List<GSModelReceived>();
            }
            _objectListeners[typeof(T)].Add(listener);
        }
        

		/// <summary>
		/// Returns null, with a warning, when nothing is stored under exactly typeof(T); asking for
		/// a base type does not find a stored derived model.
		/// </summary>
		public T FetchModel<T>() where T : GSModel
		{
            LogUtils.LogDebug("Model Container: Trying to fetch model: {0}", typeof(T));
            Type modelType = typeof (T);

			if (_objects.ContainsKey(modelType))
			{
                LogUtils.LogDebug("Model Container: Model found.");
                return (T)_objects[modelType];
            }
            LogUtils.LogWarning("Model Container: No model found for type {0}.", typeof(T));
			return null;
		}

	    #region Volatile Models
        /// <summary>
        /// A non-null model overwrites any model already stored under the key. A null model is only
        /// logged and leaves the existing entry untouched.
        /// </summary>
        internal void StoreVolatile(string key, GSModel model)
        {
            if (model != null)
            {
                _volatileStore[key] = model;
            }
            else
            {
                LogUtils.LogWarning("Model Container: There was an attempt to store a null model for key {0} in the volatile store.", key);
            }
        }

        /// <summary>
        /// This function pops the model of the requested model type in the volatile store.
        /// The model is removed from the volatile store, and given to the caller. Therefore,
        /// the caller must acquire ownership.
        /// </summary>
        internal T PopVolatileModel<T>(string key) where T : GSModel
        {
            LogUtils.LogDebug("Model Container: Trying to fetch transient model: {0}", typeof(T));
            
            if (_volatileStore.ContainsKey(key))
            {
                LogUtils.LogDebug("Model Container: Model found.");
                var model = _volatileStore[key];
                // A type mismatch is only logged. The entry is removed first, and the cast below
                // then throws InvalidCastException if the model is not a T.
                if (model.GetType() != typeof (T))
                {
                    LogUtils.LogDebug("Model Container: Key {0} found in volatile store, but specifed type {1} did not match actual type {2}.", key, typeof(T), model.GetType());
                }
                _volatileStore.Remove(key);
                return (T)model;
            }
            LogUtils.LogWarning("Model Container: No transient model found for key {0}.", key);
            return null;
        }
        #endregion
        #endregion

        #region Backing Fields

        private Dictionary<Type, GSModel>                       _objects;
	    private Dictionary<Type, List<GSModelReceived>>         _objectListeners;

        #endregion

        private Dictionary<string, GSModel>                     _volatileStore;

	}
}
