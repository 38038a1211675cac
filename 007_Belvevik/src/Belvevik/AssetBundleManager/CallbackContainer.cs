/*
 * Collects callbacks by asset name and later invokes them with the matching objects from a loaded
 * bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.AssetBundleManager
{
    public class CallbackContainer
    {
        private Dictionary<string, Action<object>> _bundleCallbacks = new Dictionary<string, Action<object>>();

        public void AddCallback(string name, Action<object> callback)
        {
            if (!_bundleCallbacks.ContainsKey(name))
                this._bundleCallbacks.Add(name, null);

            // Combining with the initial null yields just the callback. Later registrations under
            // the same name chain onto it and run in order.
            this._bundleCallbacks[name] = (Action<object>)Delegate.Combine(this._bundleCallbacks[name], callback);
        }

        public void ReplayCallbacks(AssetBundle bundle)
        {
            // Objects with no registered name are skipped. A name appearing twice in the bundle
            // fires its callbacks twice.
            foreach (var x in bundle.LoadAll())
            {
                if (this._bundleCallbacks.ContainsKey(x.name))
                    this._bundleCallbacks[x.name](x);
            }
        }
    }
}
