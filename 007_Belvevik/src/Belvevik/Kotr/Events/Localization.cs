/*
 * Keeps the two language delegates in private static fields behind custom event accessors, so
 * outside code can only add or remove handlers. The static trigger method raises the load-complete
 * event, and Localize forwards a key to L10NUtils.
 */
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Kotr.Events
{
    /// <summary>
    /// Static relay for language events: the end of a language file load into Localization, and a
    /// change of the current language.
    /// </summary>
    public class Localization
    {
        public delegate void LanguageLoadedEvent(bool hadError, bool localizationUpdated);
        public delegate void LanguageChangedEvent();

        private static LanguageLoadedEvent _onLanguageLoadedToLocalizationComplete;
        private static LanguageChangedEvent _onLanguageChanged;

        public static event LanguageLoadedEvent OnLanguageLoadedToLocalizationComplete
        {
            add { _onLanguageLoadedToLocalizationComplete += value; }
            remove { _onLanguageLoadedToLocalizationComplete -= value; }
        }

        public static event LanguageChangedEvent OnLanguageChanged
        {
            add { _onLanguageChanged += value; }
            remove { _onLanguageChanged -= value; }
        }

        public static void TriggerLanguageLoadedToLocalizationComplete(bool hadError, bool localizationUpdated)
        {
            // The null check matters because invoking a delegate with no subscribers throws a
            // NullReferenceException.
            if (null != _onLanguageLoadedToLocalizationComplete)
            {
                // The handlers run synchronously on the caller's thread, in the order they
                // subscribed.
                _onLanguageLoadedToLocalizationComplete(hadError, localizationUpdated);
            }
        }

        public static string Localize(string key)
        {
            return L10NUtils.Localize(key);
        }
    }
}
