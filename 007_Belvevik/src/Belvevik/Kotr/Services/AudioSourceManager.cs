/*
 * Wraps one AudioSource whose volume is stored in UserPrefs under volume_<name>, keeping the
 * field, the source and the preference in step. Every Volume read reloads the preference. The
 * setter clamps, applies and saves the value, and raises the static unmute event when the level
 * rises from zero. A preference-change listener does the same syncing when the key is changed
 * elsewhere, and assigning Source loads the stored level into the new source.
 */
using Belvevik.Kotr.Events;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    #region Class: AudioSourceManager
    public class AudioSourceManager
    {
        #region Source Declarations
        private static float DEFAULT_VOLUME = 0.75f;
        private static bool DEFAULT_MUTED = false;
        private float _volume = DEFAULT_VOLUME;
        private bool _muted = DEFAULT_MUTED;
        private AudioSource _source;
        private string _volumeName;
        #endregion

        #region Source Code

        public AudioSourceManager(string name)
        {
            _volumeName = string.Format("volume_{0}", name);
            UserPrefs.OnPlayerPrefChangedEvent -= OnVolumeChanged;
            UserPrefs.OnPlayerPrefChangedEvent += OnVolumeChanged;
        }

        public float Volume
        {
            get
            {
                // This getter has side effects: it overwrites _volume from preferences and pushes
                // the value onto the source.
                _volume = UserPrefs.GetFloat(_volumeName, DEFAULT_VOLUME);
                if (_source != null)
                {
                    _source.volume = _volume;
                }
                return _volume;
            }
            set
            {
                // Unmute audio sources which were previously muted
                float currentVolume = _volume;

                // Clamped to the 0..1 range, so 1.4 is stored as 1.0 and -0.2 as 0.
                _volume = Mathf.Clamp(value, 0.0f, 1.0f);

                if (_source != null)
                {
                    _source.volume = _volume;
                }
                UserPrefs.SetFloat(_volumeName, _volume, true);
                UserPrefs.Save();

                // Only unmute when going from no sound to sound
                if (Mathf.Approximately(currentVolume, 0.0f) && _volume > 0.0f)
                {
                    Belvevik.Kotr.Events.AudioSourceManager.TriggerVolumeUnmuted(_volumeName, _volume);
                }
            }
        }

        public bool Muted
        {
            get
            {
                // True only for an exact 0. Any assignment, true or false, zeroes the field
                // without touching the source or preferences, so the next Volume read restores the
                // stored level.
                return (_volume == 0.0f);
            }
            set
            {
                _volume = 0.0f;
            }
        }

        public AudioSource Source
        {
            get
            {
                return _source;
            }

            set
            {
                _source = value;
                LoadPlayerSettings();
            }
        }

        private void OnVolumeChanged(string key)
        {
            if (key == _volumeName)
            {
                // Unmute audio sources which were previously muted
                float currentVolume = _volume;

                // No default is given here, and the new level reaches the source only after the
                // unmute event has been raised.
                _volume = Mathf.Clamp(UserPrefs.GetFloat(key), 0.0f, 1.0f);

                // Only unmute when going from no sound to sound
                if (Mathf.Approximately(currentVolume, 0.0f) && _volume > 0.0f)
                {
                    Belvevik.Kotr.Events.AudioSourceManager.TriggerVolumeUnmuted(_volumeName, _volume);
                }


                if (_source != null)
                {
                    _source.volume = _volume;
                }
            }
        }

        ~AudioSourceManager()
        {
            UserPrefs.OnPlayerPrefChangedEvent -= OnVolumeChanged;
        }

        /// <summary>
        /// Only call this with a non-null _source. Reads the device-wide value (the one that
        /// SavePlayerSettings writes), as a source is assigned before any account is known.
        /// </summary>
        private void LoadPlayerSettings()
        {
            _volume = UserPrefs.GetFloat(_volumeName, DEFAULT_VOLUME, false);
            _source.volume = _volume;
        }

        public void SavePlayerSettings()
        {
            PlayerPrefs.SetFloat(_volumeName, _volume);
            PlayerPrefs.Save();
        }
        #endregion
    }
    #endregion
}
