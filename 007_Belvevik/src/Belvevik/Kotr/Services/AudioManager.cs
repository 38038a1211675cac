/*
 * Plays background music and sound effects through two AudioSourceManager wrappers, one per
 * channel, each backed by an AudioSource added to a caller-supplied GameObject.
 * CreateRequiredComponents must run before any play or stop call, because those dereference the
 * sources. Every playback path ends in the five-argument PlaySound, which applies per-clip volume
 * overrides and the channel volume. Scene music is chosen by loaded level name. If a level loads
 * while music is muted, a flag is set so the unmute event can start the music later.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Events;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    #region Class: AudioManager
    public class AudioManager
    {
        #region Source Declarations
        private AudioListener _listener;
        private Dictionary<string, string> _sceneMusic;
        private bool _playMusicWhenUnmuted;
        #endregion

        #region Source Code

        public AudioManager()
        {
            // These names become the preference keys volume_music and volume_sfx.
            MusicSourceManager = new AudioSourceManager("music");
            SoundEffectsSourceManager = new AudioSourceManager("sfx");

            // Only these two level names have music, and any other level leaves the current music
            // unchanged.
            _sceneMusic = new Dictionary<string, string>();
            _sceneMusic.Add("settlement", "music/music_01");
            _sceneMusic.Add("worldmap", "music/music_01");

            // Subscribes to the static unmute event so that music held back while muted can start
            // once a volume rises from zero.
            Belvevik.Kotr.Events.AudioSourceManager.OnVolumeUnmuted += OnMusicVolumeUnmuted;
        }

        public string CurrentMusic { get; protected set; }

        public AudioSourceManager MusicSourceManager { get; protected set; }

        public AudioSourceManager SoundEffectsSourceManager { get; protected set; }

        ~AudioManager()
        {
            Belvevik.Kotr.Events.AudioSourceManager.OnVolumeUnmuted -= OnMusicVolumeUnmuted;
        }

        /// <summary>
        /// Assigning each Source makes its wrapper load the stored channel volume into the new
        /// AudioSource.
        /// </summary>
        public void CreateRequiredComponents(GameObject parent)
        {
            // Grab Listener
            _listener = parent.AddComponent<AudioListener>();

            // Create the Background Music audio source...
            MusicSourceManager.Source = parent.gameObject.AddComponent<AudioSource>();
            MusicSourceManager.Source.loop = true;

            // Create the Sound Effects audio source...
            SoundEffectsSourceManager.Source = parent.gameObject.AddComponent<AudioSource>();
        }

        public AudioSource StopMusic()
        {
            MusicSourceManager.Source.Stop();
            return MusicSourceManager.Source;
        }

        public AudioSource PlayMusic(string clipName, bool loop)
        {
            // A failed load gives a null clip, which the clip overload logs before returning the
            // music source.
            AudioClip clip = ClientSingleton.Instance.AssetBundleManager.LoadAsset(clipName, typeof(AudioClip)) as AudioClip;
            return PlayMusic(clip, loop);
        }

        public AudioSource PlayMusic(AudioClip clip, bool loop)
        {
            // CurrentMusic is set before playback, so it names the clip even when PlaySound later
            // skips playing because the volume is zero.
            CurrentMusic = clip != null ? clip.name : null;
            if (clip != null)
            {
                // Music always takes the non-one-shot path, which puts the clip on the looping
                // music source.
                return PlaySound(clip, 1.0f, 1.0f, false, true);
            }

            Logger.LogUi(LogLevel.INFO, string.Format("Music clip '{0}' is NULL", CurrentMusic));
            return MusicSourceManager.Source;
        }

        public AudioSource PlaySoundClip(AudioClip clip)
        {
            return PlaySound(clip, 1.0f, 1.0f, false);
        }

        public AudioSource PlaySound(AudioClip clip)
        {
            return PlaySound(clip, 1.0f, 1.0f, true);
        }

        public AudioSource PlaySound(AudioClip clip, float volume)
        {
            return PlaySound(clip, volume, 1.0f, true);
        }

        /// <summary>
        /// An override for the clip's name replaces the caller's volume before channel scaling. For
        /// example, volume 0.5 with an override of 0.8 and a channel volume of 0.75 gives 0.8 *
        /// 0.75 = 0.6.
        /// </summary>
        public AudioSource PlaySound(AudioClip clip, float volume, float pitch, bool oneShot, bool music = false)
        {
            if (clip == null)
                return null;

            if (ClientSingleton.Instance.VolumeOverridesManager != null)
            {
                if (ClientSingleton.Instance.VolumeOverridesManager.Volumes.ContainsKey(clip.name))
                    volume = ClientSingleton.Instance.VolumeOverridesManager.Volumes[clip.name];
            }

            // Reading a channel's Volume also reloads it from preferences and pushes it onto that
            // source.
            if (music == true)
                volume *= MusicSourceManager.Volume;
            else
                volume *= SoundEffectsSourceManager.Volume;

            // Returns null without playing when the scaled volume is zero or no listener has been
            // created yet.
            if (clip != null && volume > 0.0f && _listener != null)
            {
                AudioSourceManager sourceManager = music ? MusicSourceManager : SoundEffectsSourceManager;
                if (sourceManager != null)
                {
                    sourceManager.Source.pitch = pitch;
                    // A one-shot leaves the source at full volume and passes the scaled level to
                    // PlayOneShot. Every other case writes the scaled level through the Volume
                    // setter, which clamps it and saves it as the channel's preference.
                    if (music == false && oneShot)
                    {
                        sourceManager.Source.volume = 1.0f;
                        sourceManager.Source.PlayOneShot(clip, volume);
                    }
                    else
                    {
                        sourceManager.Volume = volume;
                        sourceManager.Source.clip = clip;
                        sourceManager.Source.Play();
                    }
                }

                return sourceManager.Source;
            }
            return null;
        }

        public void StopSfx()
        {
            SoundEffectsSourceManager.Source.Stop();
        }

        /// <summary>
        /// If music is muted at load, the flag lets the unmute handler retry. PlaySceneMusic still
        /// runs now, but PlaySound skips playback at zero volume.
        /// </summary>
        public void LevelWasLoaded(int level)
        {
            if (MusicSourceManager.Muted)
            {
                _playMusicWhenUnmuted = true;
            }
            PlaySceneMusic();
        }

        /// <summary>
        /// sourceName is not checked, so unmuting either channel releases the pending scene music.
        /// </summary>
        private void OnMusicVolumeUnmuted(string sourceName, float volume)
        {
            if (_playMusicWhenUnmuted)
            {
                _playMusicWhenUnmuted = false;
                PlaySceneMusic();
            }
        }

        /// <summary>
        /// Music starts only when the level has an entry and that entry differs from CurrentMusic,
        /// so reloading a level with the same track does not restart it.
        /// </summary>
        private void PlaySceneMusic()
        {
            if (_sceneMusic.ContainsKey(Application.loadedLevelName))
            {
                if (CurrentMusic == null || !CurrentMusic.Equals(_sceneMusic[Application.loadedLevelName]))
                {
                    Logger.LogUi(LogLevel.VERBOSE, "Starting music " + _sceneMusic[Application.loadedLevelName]);
                    PlayMusic(_sceneMusic[Application.loadedLevelName], true);
                }
            }
        }
        #endregion
    }
    #endregion
}
