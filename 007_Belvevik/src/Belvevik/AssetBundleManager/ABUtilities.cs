using UnityEngine;
using System.Collections;

namespace Belvevik.AssetBundleManager
{
    public class ABUtilities
    {
        /// <summary>
        /// Returns what the GLES20 glGetString call gives for the GL_EXTENSIONS constant. The
        /// AndroidJavaClass calls need the Android Java bridge, so this is only usable in an
        /// Android player.
        /// </summary>
        public static string GetMaxTextureSize()
        {
            using (AndroidJavaClass gl = new AndroidJavaClass("android.opengl.GLES20"))
            {
                using (AndroidJavaClass bufferClass = new AndroidJavaClass("java.nio.ByteBuffer"))
                {
                    AndroidJavaObject buffer = bufferClass.CallStatic<AndroidJavaObject>("allocate", 1);
                    int GL_EXTENSIONS = gl.GetStatic<int>("GL_EXTENSIONS");
                    return gl.CallStatic<string>("glGetString", GL_EXTENSIONS);
                }
            }
        }

        public static string GetStreamingAssetsPath()
        {
            var streamingAssetsPath = Application.streamingAssetsPath;

            return streamingAssetsPath;
        }

        /// <summary>
        /// The callback runs once after the request ends. It receives the response text, or an
        /// empty string when there was an error or no text, so callers should test for empty rather
        /// than null.
        /// </summary>
        public static IEnumerator FetchAssetManifest(string url, System.Action<string> callback)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                {
                    callback(www.text);
                }
                else
                {
                    callback(string.Empty);
                }
            }
        }

        /// <summary>
        /// The three Metro variants share the name "WSA". Any platform not listed, editor and
        /// desktop included, falls back to "Default".
        /// </summary>
        public static string GetApplicationSuffix()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    return "iPhone";
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.WP8Player:
                    return "WP8";
                case RuntimePlatform.MetroPlayerX86:
                case RuntimePlatform.MetroPlayerX64:
                case RuntimePlatform.MetroPlayerARM:
                    return "WSA";
                default:
                    return "Default";
            }
        }
    }
}
