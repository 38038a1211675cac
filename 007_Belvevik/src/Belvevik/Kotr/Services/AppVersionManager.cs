/*
 * Keeps a list of the client versions that the platform service permits and compares the running
 * client's version with it. Start builds the request URL once, parses the client's own version
 * (not for the test build) and starts a polling coroutine on the client singleton. Each pass
 * downloads JSON, picks the version array for the current platform, rebuilds and sorts the
 * permitted list, runs CheckVersion, and then schedules the next pass five minutes later.
 * CheckVersion tells the context that the client is outdated when its version is not in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Lumberjack;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    #region Class: AppVersionManager
    public class AppVersionManager
    {
        /// <summary>
        /// Stays null for the test build string or an unparsable version, and in either case
        /// CheckVersion does nothing.
        /// </summary>
        private System.Version _gameVersion = null;
        private string _platformUrl = "v1/products/1/settings/VERSION";
        private List<Version> _permittedVersions = new List<Version>();

        private string VersionUrl { get; set; }

        #region Source Code
        /// <summary>
        /// VersionUrl also serves as the running flag: once it is set, later calls return without
        /// starting a second polling loop.
        /// </summary>
        public void Start(string platformServicesUrl)
        {
            if (!string.IsNullOrEmpty(VersionUrl))
            {
                Logger.LogUi(LogLevel.DEBUG, "Version Mananger already running, ignoring.");
                return;
            }

            VersionUrl = platformServicesUrl + "/" + _platformUrl;
            try
            {
                if (ClientSingleton.Instance.KotrVersion != "test_build")
                {
                    _gameVersion = new System.Version(ClientSingleton.Instance.KotrVersion);
                }
            }
            catch (Exception e)
            {
                Logger.LogUi(LogLevel.ERROR, string.Format("Unable to parse client version properly::{0}\n{1}", ClientSingleton.Instance.KotrVersion, e.ToString()));
            }

            // This class is not a MonoBehaviour, so the coroutine is hosted by the client
            // singleton.
            ClientSingleton.Instance.StartCoroutine(UpdateVersion());
        }

        private IEnumerator UpdateVersion()
        {
            // Load version definition.
            using (var www = new WWW(VersionUrl))
            {
                yield return www;
                // The list is cleared before the response is inspected, so a failed or empty
                // response leaves it empty until the next successful poll.
                _permittedVersions.Clear();

                if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                {
                    JsonNode root = new JsonNode(www.text);
                    JsonNode versionsArrayNode = null;
                    // Each block tests a different platform, and the editor players read the ios
                    // array. If the root has no field for the current platform, versionsArrayNode
                    // stays null, the list stays empty and no check runs.
                    if ((Application.platform == RuntimePlatform.IPhonePlayer) &&
                        (root.HasField("ios")))
                    {
                        versionsArrayNode = root.GetField("ios");
                    }
                    if ((Application.platform == RuntimePlatform.Android) &&
                        (root.HasField("android")))
                    {
                        versionsArrayNode = root.GetField("android");
                    }
                    if (((Application.platform == RuntimePlatform.OSXWebPlayer) ||
                        (Application.platform == RuntimePlatform.WindowsWebPlayer)) &&
                        (root.HasField("web")))
                    {
                        versionsArrayNode = root.GetField("web");
                    }
                    if ((Application.platform == RuntimePlatform.WP8Player) &&
                        (root.HasField("wp8")))
                    {
                        versionsArrayNode = root.GetField("wp8");
                    }
                    if (((Application.platform == RuntimePlatform.MetroPlayerARM) ||
                        (Application.platform == RuntimePlatform.MetroPlayerX64) ||
                        (Application.platform == RuntimePlatform.MetroPlayerX86)) &&
                        (root.HasField("wsa")))
                    {
                        versionsArrayNode = root.GetField("wsa");
                    }
                    if (((Application.platform == RuntimePlatform.OSXEditor) ||
                        (Application.platform == RuntimePlatform.WindowsEditor)) &&
                        (root.HasField("ios")))
                    {
                        versionsArrayNode = root.GetField("ios");
                    }

                    if (versionsArrayNode != null)
                    {
                        ArrayList versionsAL = versionsArrayNode.list;

                        for (int i = 0; i < versionsAL.Count; i++)
                        {
                            try
                            {
                                // Each entry's string must parse as a System.Version, such as
                                // "1.2.3". An entry that fails is logged and skipped, and the rest
                                // of the list is still loaded.
                                _permittedVersions.Add(new System.Version(((JsonNode)versionsAL[i]).str));
                            }
                            catch (Exception e)
                            {
                                Logger.LogUi(LogLevel.WARN, "Exception parsing json for allowed client versions:: " + e.ToString());
                                // and just ignore....
                            }
                        }

                        // An ascending sort puts the newest permitted version last, which
                        // CheckVersion uses to spot a client that is permitted but not current.
                        // For example, [1.3, 1.1, 1.2] becomes [1.1, 1.2, 1.3].
                        _permittedVersions.Sort();
                        // Check version when we have valid permitted versions.
                        CheckVersion();
                    }
                }
            }

            // Repeat every 5 minutes
            yield return new WaitForSeconds(300.0f);
            // The pass does not loop. It starts a fresh coroutine after 300 seconds, so polling
            // goes on as long as the singleton keeps running coroutines.
            ClientSingleton.Instance.StartCoroutine(UpdateVersion());
        }

        /// <summary>
        /// IndexOf compares versions by value, and component count matters: 1.2 and 1.2.0 are not
        /// equal. With [1.1, 1.2, 1.3], client 1.0 gets -1 and the outdated notice, client 1.2 gets
        /// index 1 (not the last index 2) and only a debug line, and client 1.3 produces nothing.
        /// </summary>
        public void CheckVersion()
        {
            if (_gameVersion != null)
            {
                int indexOfVersion = _permittedVersions.IndexOf(_gameVersion);
                if (indexOfVersion == -1)
                {
                    // Version is not permitted.
                    Logger.LogUi(LogLevel.INFO, "Outdated client version");
                    KotrContext.Instance.NotifyClientOutdated();
                }
                else if (indexOfVersion != (_permittedVersions.Count - 1))
                {
                    // Version is permitted, but not the most recent one.
                    Logger.LogUi(LogLevel.DEBUG, "Client version not most recent - but still permitted to connect - version::" + _gameVersion.ToString());
                }
            }
        }
        #endregion
    }
    #endregion
}
