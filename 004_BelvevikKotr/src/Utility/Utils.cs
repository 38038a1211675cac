/*
 * Static helpers for debug asserts, editor detection, float clamping, speed-up prices in gold and
 * silver, and URL query strings.
 */
#region Namespaces

using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using Belvevik.Kotr.Model;
using UnityEngine;

#endregion

namespace Belvevik.Kotr.Utility
{
    public class Utils
    {
        /// <summary>
        /// With Conditional, calls and their argument expressions are dropped entirely when DEBUG
        /// is not defined.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Assert(bool condition)
        {
            if (!condition)
            {
                throw new Exception();
            }
        }

        public static bool InEditor()
        {
            return Application.platform == RuntimePlatform.WindowsEditor ||
                   Application.platform == RuntimePlatform.OSXEditor;
        }

        public static float Clamp01(float val)
        {
            return Clamp(val, 0.0f, 1.0f);
        }

        public static float Clamp(float val, float min, float max)
        {
            // Returns max when val exceeds max, even if min is greater than max. A NaN val fails
            // both comparisons and is returned unchanged.
            return (val > max) ? max : (val < min) ? min : val;
        }

        /// <summary>
        /// Time up to PaymentTimeLimit is free and only the excess is charged, rounded up: with a
        /// limit of 300, 421 seconds and rate 0.25, the cost is 121*0.25 = 30.25, so 31 gold.
        /// </summary>
        public static int GetSpeedupCost(int timeInSeconds, float goldConversionRate)
        {
            int gameTimeLimit = ServerConfig.StaticModel.Config.PaymentTimeLimit;
            if (timeInSeconds <= gameTimeLimit)
            {
                return 0;
            }
            int realTimeRemaining = timeInSeconds - gameTimeLimit;
            return (int) Math.Ceiling(realTimeRemaining*goldConversionRate);
        }
        
        public static int GetSilverSpeedupCost(int timeInSeconds, float silverConversionRate)
        {
            // Rounds time up to whole minutes, then truncates the price: 90 seconds counts as 2
            // minutes, and at rate 1.2 that costs 2.4, so 2.
            int realTimeRemainingInMinutes = (int)Math.Ceiling(timeInSeconds / (double)60);
            return (int)(realTimeRemainingInMinutes * silverConversionRate);
        }

        /// <summary>
        ///     Returns a query string, which is suitable for making URL requests, built from the passed in parameters.
        /// </summary>
        /// <param name="urlParameters">
        ///     A map of parameter names to values, which will be turned into the query string.
        ///     Functions like {foo:bar} will become a query string like "foo=bar".
        /// </param>
        public static string GetUrlEncodedString(Dictionary<string, string> urlParameters)
        {
            int numberOfParameters = urlParameters.Count;

            if (numberOfParameters == 0)
            {
                return String.Empty;
            }

            string urlParametersString = String.Empty;
            // The initial capacity is the parameter count, not a character length; the builder
            // grows as needed.
            StringBuilder stringBuilder = new StringBuilder(numberOfParameters);

            int stringLoopIndex = 0;
            foreach(KeyValuePair<string, string> urlParameter in urlParameters)
            {
                // Only values are escaped; keys are written as given. A '&' goes between pairs but
                // not after the last one.
                stringBuilder.AppendFormat("{0}={1}", urlParameter.Key, WWW.EscapeURL(urlParameter.Value));
                if (stringLoopIndex < (numberOfParameters - 1))
                {
                    stringBuilder.Append("&");
                }
                stringLoopIndex++;
            }

            urlParametersString = stringBuilder.ToString();

            return urlParametersString;
        }

    }
}
