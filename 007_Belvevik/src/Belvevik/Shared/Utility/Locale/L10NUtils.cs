using System;
using System.Globalization;

namespace Belvevik.Shared.Utility.Locale
{
    /// <summary>
    /// Text, number and time formatting in the current language (also as extension methods). Strings come from the language
    /// file that LanguageManager loads into Localization; numbers use the culture of the current
    /// language code. All times are in milliseconds.
    /// </summary>
    public static class L10NUtils
    {
        public static string Localize(this string key)
        {
            return Localization.Localize(key);
        }

        public static string GetCurrentLanguage()
        {
            return Localization.instance.GetCurrentLanguage();
        }

        public static string GetCurrentLanguageCode()
        {
            return Localization.instance.currentLanguageCode;
        }

        /// <summary>
        /// The culture of the current language code, or the invariant culture when there is no
        /// Localization or the code names no culture.
        /// </summary>
        private static CultureInfo CurrentCulture
        {
            get
            {
                if (Localization.instance == null || string.IsNullOrEmpty(Localization.instance.currentLanguageCode))
                {
                    return CultureInfo.InvariantCulture;
                }

                try
                {
                    return CultureInfo.GetCultureInfo(Localization.instance.currentLanguageCode);
                }
                catch (CultureNotFoundException)
                {
                    return CultureInfo.InvariantCulture;
                }
            }
        }

        public static string LocalizeNumber(this int value)
        {
            return LocalizeNumber((long)value);
        }

        public static string LocalizeNumber(this long value)
        {
            return value.ToString("N0", CurrentCulture);
        }

        public static string LocalizeNumber(this double value, int decimals = 0)
        {
            return value.ToString("N" + decimals, CurrentCulture);
        }

        /// <summary>
        /// 999 stays 999; 1500 gives 1.5K and 2000000 gives 2,000K.
        /// </summary>
        public static string LocalizeNumberToThousands(long value)
        {
            if (Math.Abs(value) < 1000)
            {
                return LocalizeNumber(value);
            }

            return (value / 1000.0).ToString("#,0.#", CurrentCulture) + "K";
        }

        public static string RemoveNumberSeparaters(string number)
        {
            return number.Replace(CurrentCulture.NumberFormat.NumberGroupSeparator, string.Empty);
        }

        public static string LocalizeMoney(double price, string currency)
        {
            return string.Format("{0} {1}", price.ToString("N2", CurrentCulture), currency);
        }

        public static string LocalizeTimestamp(DateTime timestamp)
        {
            return timestamp.ToLocalTime().ToString("g", CurrentCulture);
        }

        /// <summary>
        /// 93784000 ms gives "1d 02:03:04" with days, "26:03:04" without.
        /// </summary>
        public static string LocalizeTime(this long milliseconds, bool showDays = false)
        {
            TimeSpan time = TimeSpan.FromMilliseconds(Math.Max(0L, milliseconds));
            if (showDays && time.Days > 0)
            {
                return string.Format("{0}d {1:00}:{2:00}:{3:00}", time.Days, time.Hours, time.Minutes, time.Seconds);
            }

            return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        /// <summary>
        /// Whole minutes: 125000 ms gives "2 min".
        /// </summary>
        public static string LocalizeTimeMinutes(this long milliseconds)
        {
            return string.Format("{0} min", LocalizeNumber((long)TimeSpan.FromMilliseconds(Math.Max(0L, milliseconds)).TotalMinutes));
        }

        /// <summary>
        /// The two largest units only: "1d 2h", "2h 3m", "3m 4s", "4s".
        /// </summary>
        public static string LocalizeTimeToTwoDegrees(long milliseconds)
        {
            return LocalizeTimeToTwoDegrees(TimeSpan.FromMilliseconds(Math.Max(0L, milliseconds)));
        }

        public static string LocalizeTimeToTwoDegrees(TimeSpan time)
        {
            if (time.Days > 0)
            {
                return string.Format("{0}d {1}h", time.Days, time.Hours);
            }
            if (time.Hours > 0)
            {
                return string.Format("{0}h {1}m", time.Hours, time.Minutes);
            }
            if (time.Minutes > 0)
            {
                return string.Format("{0}m {1}s", time.Minutes, time.Seconds);
            }
            return string.Format("{0}s", Math.Max(0, time.Seconds));
        }

        /// <summary>
        /// Every unit that is not zero: "1d 2h 3m 4s"; zero gives "0s".
        /// </summary>
        public static string LocalizeTimePretty(long milliseconds)
        {
            TimeSpan time = TimeSpan.FromMilliseconds(Math.Max(0L, milliseconds));
            string text = string.Empty;
            if (time.Days > 0) text += time.Days + "d ";
            if (time.Hours > 0) text += time.Hours + "h ";
            if (time.Minutes > 0) text += time.Minutes + "m ";
            if (time.Seconds > 0 || text.Length == 0) text += time.Seconds + "s";
            return text.TrimEnd();
        }

        /// <summary>
        /// The span in the largest whole unit: "3 days", "5 hours", "12 minutes".
        /// </summary>
        public static string LocalizeTimeToSpans(long milliseconds)
        {
            TimeSpan time = TimeSpan.FromMilliseconds(Math.Max(0L, milliseconds));
            if (time.Days > 0)
            {
                return string.Format("{0} {1}", time.Days, time.Days == 1 ? "day" : "days");
            }
            if (time.Hours > 0)
            {
                return string.Format("{0} {1}", time.Hours, time.Hours == 1 ? "hour" : "hours");
            }
            return string.Format("{0} {1}", time.Minutes, time.Minutes == 1 ? "minute" : "minutes");
        }
    }
}
