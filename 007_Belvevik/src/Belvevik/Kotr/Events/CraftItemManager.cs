/*
 * Broadcasts a parameterless notification through a static event whose add and remove accessors
 * edit one private static delegate; TriggerOnRenderTextureRecreate calls every handler registered
 * at that moment.
 */
using UnityEngine;
using Belvevik.Shared.UI.API;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Model.Items;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.Events
{
    internal class CraftItemManager
    {
        public static event OnRenderTextureRecreate OnRenderTextureRecreateDelegate
        {
            add
            {
                _onRenderTextureRecreate += value;
            }
            remove
            {
                _onRenderTextureRecreate -= value;
            }
        }

        private static OnRenderTextureRecreate _onRenderTextureRecreate;

        public static void TriggerOnRenderTextureRecreate()
        {
            // The field is null while nobody is subscribed, and invoking null would throw.
            if (_onRenderTextureRecreate != null)
            {
                _onRenderTextureRecreate();
            }
        }

        public delegate void OnRenderTextureRecreate();
    }
}
