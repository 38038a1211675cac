/*
 * Downloads localization text for one of the Languages values from a CDN and loads it into the
 * Localization singleton. The download is skipped when that language and CDN version are already
 * loaded. Start records the CDN base and its VERSION URL. SetLanguage and LevelWasLoaded turn a
 * language name into the enum and call ActivateLanguage, which runs one coroutine at a time: it
 * refreshes the version number, requests "<cdn>/<Language>.txt" through WebAssetHolder, then
 * raises the localization-complete event with the outcome. When a scene reload is asked for, a
 * one-shot handler on that event clears the UI cache and reapplies the language.
 */
using System;
using System.Collections;
using System.Text;
using Belvevik.Kotr.Events;
using Belvevik.Lumberjack;
using UnityEngine;
using Localization_Events = Belvevik.Kotr.Events.Localization;

namespace Belvevik.Kotr.Services
{
    public class LanguageManager
    {
        /// <summary>
        /// If this is changed, language changed ...  also CN must be updated.
        /// </summary>
        public enum Languages
        {
            /// <summary>
            /// Member names serve both as download file names and as the strings Enum.Parse
            /// accepts, so renaming one changes both.
            /// </summary>
            English = 0,
            French,
            Italian,
            German,
            Spanish,
            Portuguese,
            Turkish,
            Russian,
        } ;

        private byte[] languageData;
        private string cndUrl;
        private string versionUrl;
        private int version;
        /// <summary>
        /// Starts at -1 so that, unless the CDN reports -1, the first activation fails the
        /// already-loaded check and downloads.
        /// </summary>
        private int _versionSetToLocalization = -1;
        private Languages _languageSetToLocalization;
        /// <summary>
        /// While this is true, ActivateLanguage drops further requests instead of queueing them.
        /// </summary>
        private bool _updateInProgress = false;
        private string _targetLanguage;

        public LanguageManager()
        {
        }

        public void Start(string cdnUrl)
        {
            // Only the first call with a non-empty URL takes effect. Later calls are ignored, even
            // when they pass a different URL.
            if (!string.IsNullOrEmpty(cndUrl))
            {
                Logger.LogUi(LogLevel.VERBOSE, "Language Mananger already running, ignoring.");
                return;
            }

            cndUrl = cdnUrl;
            // Builds the version file URL by plain concatenation, so "cdn" becomes "cdn/VERSION".
            versionUrl = string.Format("{0}{1}", cndUrl, "/VERSION");
        }

        /// <summary>
        /// Formats a URL with the given language parameter.
        /// </summary>
        /// <param name="l">Language to query.</param>
        /// <returns>Resolved URL.</returns>
        private string Url(Languages l)
        {
            return string.Format("{0}/{1}.txt", cndUrl, l.ToString());
        }

        /// <summary>
        /// Callback for Unity to inform us when a level has been completed.
        /// </summary>
        /// <param name="level">Index of loaded level from build settings</param>
        public void LevelWasLoaded(int level)
        {
            // Does nothing until Start has set the CDN URL. Any pending reload handler is removed
            // first, so this activation's completion event neither clears the UI cache nor
            // reapplies the language.
            if (Localization.instance != null && !string.IsNullOrEmpty(cndUrl))
            {
                Localization_Events.OnLanguageLoadedToLocalizationComplete -=
                    Localization_Events_OnLanguageLoadedToLocalizationComplete;
                ActivateLanguage(
                    (Languages) System.Enum.Parse(typeof (Languages), Localization.instance.GetCurrentLanguage()));
            }
        }

        /// <summary>
        /// Allow the game to switch to another language on the fly.
        /// </summary>
        /// <param name="language">Language to switch to.</param>
        public void SetLanguage(string language, bool reloadScene, bool userPicked = false)
        {
            // Records the most recently requested language.
            _targetLanguage = language;

            // Without a Localization instance, the request is only recorded in _targetLanguage.
            if (Localization.instance != null)
            {
                if (userPicked)
                {
                    Localization.instance.userPickedLanguage = language;
                }

                if (reloadScene)
                {
                    // Removing before adding keeps at most one subscription, even when SetLanguage
                    // is called repeatedly.
                    Localization_Events.OnLanguageLoadedToLocalizationComplete -=
                        Localization_Events_OnLanguageLoadedToLocalizationComplete;
                    Localization_Events.OnLanguageLoadedToLocalizationComplete +=
                        Localization_Events_OnLanguageLoadedToLocalizationComplete;
                }

                // The name must match a Languages member exactly, because Enum.Parse throws
                // otherwise.
                ActivateLanguage((Languages) System.Enum.Parse(typeof (Languages), language));
            }
        }

        public bool LanguageWasPicked()
        {
            if (Localization.instance != null)
            {
                return !string.IsNullOrEmpty(Localization.instance.userPickedLanguage);
            }
            return false;
        }

        /// <summary>
        /// The handler removes itself on every outcome, so it acts on at most one completion event.
        /// It refreshes the UI only when the load succeeded and actually replaced the loaded text.
        /// </summary>
        private void Localization_Events_OnLanguageLoadedToLocalizationComplete(bool hadError, bool localizationUpdated)
        {
            if (!hadError && localizationUpdated)
            {
                ClientSingleton.Instance.ClearUICache();
                Localization.instance.SetCurrentLanguage(_languageSetToLocalization.ToString(), true);
            }

            Localization_Events.OnLanguageLoadedToLocalizationComplete -=
                Localization_Events_OnLanguageLoadedToLocalizationComplete;
        }

        /// <summary>
        /// Get latest version number from CDN
        /// </summary>
        private IEnumerator UpdateLanguageVersion()
        {
            Logger.LogUi(LogLevel.VERBOSE, "LANGUAGEMANGER:UpdateLanguageVersion from " + versionUrl);
            using (WWW req = new WWW(versionUrl))
            {
                yield return req;
                // On a request error, version keeps its previous value, and that value is then
                // used for the cache check and the download below.
                if (string.IsNullOrEmpty(req.error))
                {
                    version = Int32.Parse(req.text);
                }
            }
        }

        public void ActivateLanguage(Languages l)
        {
            if (!_updateInProgress)
            {
                _updateInProgress = true;
                ClientSingleton.Instance.StartCoroutine(_activateLanguage(l));
            }
        }

        private IEnumerator _activateLanguage(Languages l)
        {
            // Runs the version coroutine inline by forwarding each yielded value, so the version
            // is updated before the comparison below.
            IEnumerator versionUpdate = UpdateLanguageVersion();
            while (versionUpdate.MoveNext())
            {
                yield return versionUpdate.Current;
            }

            // If we've already loaded this language.
            if (_languageSetToLocalization == l && version == _versionSetToLocalization)
            {
                Logger.LogUi(LogLevel.VERBOSE, "LANGUAGEMANGER:ActivateLanguage have correct version");
                Localization_Events.TriggerLanguageLoadedToLocalizationComplete(false, false);
                _updateInProgress = false;
                yield break;
            }

            Logger.LogUi(LogLevel.VERBOSE, "LANGUAGEMANGER:ActivateLanguage getting language:0" + l.ToString());

            // The version is passed to WebAssetHolder together with the URL. The callback clears
            // _updateInProgress on both branches, so a new activation can start only after this
            // one has reported.
            WebAssetHolder.Instance.RequestWebAsset(Url(l), version, typeof (string), (a, item) =>
            {
                if (a)
                {
                    Logger.LogUi(LogLevel.VERBOSE, "LANGUAGEMANGER:ActivateLanguage loadFromBytes");
                    Localization.instance.Load(l.ToString(), Encoding.UTF8.GetBytes((string) item.Item));
                    _languageSetToLocalization = l;
                    _versionSetToLocalization = version;
                    Localization_Events.TriggerLanguageLoadedToLocalizationComplete(false, true);
                    _updateInProgress = false;
                    PlayerPrefs.Save();
                }
                else
                {
                    Logger.LogUi(LogLevel.VERBOSE, "LANGUAGEMANGER:ActivateLanguage had error");
                    Localization_Events.TriggerLanguageLoadedToLocalizationComplete(true, false);
                    _updateInProgress = false;
                }
            }, null);
        }

        public string GetCurrentLanguageCode()
        {
            return Localization.instance.currentLanguageCode;
        }
    }
}
