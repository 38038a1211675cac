/*
 * A persistent MonoBehaviour that gives the static download manager a frame loop and a host for
 * coroutines. CheckInstance reuses an existing component or creates a DontDestroyOnLoad GameObject
 * for one. After that, LateUpdate drives AssetBundleDownloadManager.OnUpdate every frame.
 */
using System.Collections;
using UnityEngine;

namespace Belvevik.AssetBundleManager
{
    internal sealed class AssetBundleDownloadUpdateDelegator : MonoBehaviour
	{
	    private static AssetBundleDownloadUpdateDelegator instance;

        /// <summary>
        /// Set only after the lookup or creation succeeds, so a failed attempt is retried on the
        /// next call.
        /// </summary>
        private static bool IsCreated;

        public static void CheckInstance()
        {
            try
            {
                if (!IsCreated)
                {
                    instance = FindObjectOfType(typeof(AssetBundleDownloadUpdateDelegator)) as AssetBundleDownloadUpdateDelegator;
                    if (instance == null)
                    {
                        GameObject AssetBundleDownloadUpdateDelegatorObject = new GameObject("HTTP Update Delegator");
                        DontDestroyOnLoad(AssetBundleDownloadUpdateDelegatorObject);
                        instance = AssetBundleDownloadUpdateDelegatorObject.AddComponent<AssetBundleDownloadUpdateDelegator>();
                    }
                    IsCreated = true;
                }
            }
            catch
            {
                // Any exception from the lookup or creation is logged and swallowed, leaving
                // instance unset.
                Debug.LogError("Please call the Setup() from one of Unity's event(eg. awake, start) before you send any request!");
            }
        }

        public static void StartCo(IEnumerator e)
        {
            CheckInstance();

            // If CheckInstance failed, instance is still null and this call throws.
            instance.StartCoroutine(e);
        }

    	void LateUpdate()
		{
			AssetBundleDownloadManager.OnUpdate();
		}

		void OnApplicationQuit()
		{
		}
	}
}
