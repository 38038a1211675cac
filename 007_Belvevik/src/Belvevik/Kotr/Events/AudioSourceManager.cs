/*
 * Provides a static unmute event that any code can subscribe to and raise. The Services
 * AudioSourceManager raises it when a channel volume rises from zero to above zero.
 */
using System;

namespace Belvevik.Kotr.Events
{
    #region Class: AudioSourceManager
    public class AudioSourceManager
    {
        public delegate void VolumeChanged(string name, float volume);
        private static VolumeChanged _onVolumeUnmuted;

        #region Source Code
        public static event VolumeChanged OnVolumeUnmuted
        {
            add
            {
                _onVolumeUnmuted += value;
            }
            remove
            {
                _onVolumeUnmuted -= value;
            }
        }

        public static void TriggerVolumeUnmuted(string name, float volume)
        {
            if (_onVolumeUnmuted != null)
            {
                // Any exception thrown by a handler is discarded, and handlers later in the
                // invocation list are then not called for that trigger.
                try
                {
                    _onVolumeUnmuted(name, volume);
                }
                catch (Exception)
                {
                }
            }

        }
        #endregion
    }
    #endregion
}
