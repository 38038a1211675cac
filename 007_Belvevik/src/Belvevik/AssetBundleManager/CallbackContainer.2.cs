/*
 * Stores callbacks per asset name, then calls each one with that asset loaded by name from a given
 * bundle. AssetBundleManager adds callbacks when tracking is on and replays them once a
 * high-quality bundle has downloaded.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Object = UnityEngine.Object;

using BestHTTP;


using Belvevik.Kotr.Events;
using Belvevik.Lumberjack;


namespace Belvevik.AssetBundleManager
{
    public class CallbackContainer
    {
        public void AddCallback(string assetName, Action<object> callback)
        {
            if (_callbacks.ContainsKey(assetName) == false)
            {
                _callbacks.Add(assetName, new List<Action<object>>());
            }

            _callbacks[assetName].Add(callback);
        }

        public void ReplayCallbacks(AssetBundle assetBundle)
        {
            foreach (var callbackPair in _callbacks)
            {
                foreach (Action<object> callback in callbackPair.Value)
                {
                    callback(assetBundle.Load(callbackPair.Key));
                }
            }

            // Clearing after a replay means each callback fires once; a later replay reaches only
            // callbacks added since.
            _callbacks.Clear();
        }

        private Dictionary<string, List<Action<object>>> _callbacks = new Dictionary<string, List<Action<object>>>();
    }
}
