/*
 * Static event hub. SigilAtlasRenderer calls TriggerOnRenderTextureRecreate after rebuilding its
 * texture, which invokes every subscriber; with no subscribers the call does nothing.
 */
using UnityEngine;
using Belvevik.Kotr.Sigil;

namespace Belvevik.Kotr.Events
{
    internal class SigilManager
    {
        public delegate void OnRenderTextureRecreate();

        private static OnRenderTextureRecreate _onRenderTextureRecreate;
        public static event OnRenderTextureRecreate OnRenderTextureRecreateDelegate
        {
            add { _onRenderTextureRecreate += value; }
            remove { _onRenderTextureRecreate -= value; }
        }

        public static void TriggerOnRenderTextureRecreate()
        {
            if (_onRenderTextureRecreate != null)
                _onRenderTextureRecreate();
        }
    }
}
