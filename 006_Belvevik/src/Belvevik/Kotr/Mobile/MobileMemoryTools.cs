/*
 * Polls the app's memory use through an Android Java helper object at most once per second. While
 * the reported megabytes exceed a fixed threshold, it draws a red bar across the top of the screen
 * showing that figure and the managed heap size. GetAppMemoryUsage fetches the helper lazily and
 * turns any failed call into 0. CheckMemoryAndDrawWarning keeps the last result in static fields
 * between refreshes, so it is meant to be called on every GUI pass.
 */
using UnityEngine;
using System;

namespace Belvevik.Kotr.Mobile
{
    public static class MobileMemoryTools
    {
        /// <summary>
        /// Threshold in megabytes. A usage of 240 draws the bar, but a usage of exactly 235 does
        /// not, because the test is strictly greater.
        /// </summary>
        private const int _minMBForWarning = 235;
        private static float _passedTime = 0;
        private static string _warningMessage = null;
        private static AndroidJavaObject _androidJniPlugin = null;
        private static Texture2D _backgroundBoxTexture = null;
        private static Texture2D _previousTexture = null;
        private static int _appMemUsage = 0;
        private static float _usedSysGCMemory = 0;
        /// <summary>
        /// Set when the class is first initialised, so the first poll happens only once more than a
        /// second has passed since then.
        /// </summary>
        private static float _refreshedTimestamp = Time.realtimeSinceStartup;

        public static void GetAndroidJNI()
        {
            using (var pluginClass = new AndroidJavaClass("com.garnovio.kotr.SDKHelper"))
            {
                _androidJniPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
            }
        }

        public static int GetFreeIOSMemory()
        {
            return 0;
        }

        public static int GetAppMemoryUsage()
        {
            if (_androidJniPlugin == null)
            {
                GetAndroidJNI();
            }

            try
            {
                // Any exception from the Java call, including one from a helper that was never
                // obtained, makes the result 0, which stays under the threshold and hides the bar.
                int result = _androidJniPlugin.Call<int>("GetMemUsageInMB");
                return result;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static void CheckMemoryAndDrawWarning()
        {
            _passedTime = Time.realtimeSinceStartup - _refreshedTimestamp;

            if (_passedTime > 1.0f) // one second passed
            {
                _refreshedTimestamp = Time.realtimeSinceStartup;
                _appMemUsage = GetAppMemoryUsage();
                if (_appMemUsage > _minMBForWarning)
                {
                    // GetTotalMemory returns a long and the division is integer, so 250,700,000
                    // bytes becomes 250 before it is stored as a float.
                    _usedSysGCMemory = System.GC.GetTotalMemory(false) / 1000000;

                    _warningMessage = string.Format(">> App using {0} MB <<      GC-TotalMem is {1} MB", _appMemUsage, _usedSysGCMemory);
                }
            }

            // Tested against the cached value on every call, not only on refresh. The bar
            // therefore stays up between polls and disappears after a poll that returns 235 or
            // less.
            if (_appMemUsage > _minMBForWarning)
            {
                if (_backgroundBoxTexture == null)
                {
                    _backgroundBoxTexture = new Texture2D(1, 1);
                    _backgroundBoxTexture.SetPixel(0, 0, new Color(1, 0.0f, 0.0f, 0.8f));
                    _backgroundBoxTexture.Apply();
                }

                // GUI.skin is shared by all immediate-mode drawing, so the box background is
                // swapped in here and restored after drawing. The style copy below is made after
                // the swap, so it picks up the red texture.
                _previousTexture = GUI.skin.box.normal.background;
                GUI.skin.box.normal.background = _backgroundBoxTexture;

                GUIStyle centeredStyle = new GUIStyle(GUI.skin.box);
                centeredStyle.alignment = TextAnchor.MiddleCenter;
                GUI.Box(new Rect(0, 0, Screen.width, 30), "test: " + _warningMessage, centeredStyle);

                GUI.skin.box.normal.background = _previousTexture;
            }
        }
    }
}
