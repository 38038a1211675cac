/*
 * Static event hub for the startup flow. Each event pairs a private delegate field with a public
 * event whose add accessor removes the handler before adding it, plus a Trigger method that
 * invokes the field only when a handler is attached. Subscribers attach through the public events,
 * and any code can fire them through the Trigger methods. All state is static, so handlers stay
 * registered until removed. The error event carries a DownloadIssueType and a message string; the
 * other events carry no data.
 */
using UnityEngine;

namespace Belvevik.Kotr.Events
{
    public class Startup
    {
        // Delegates
        public delegate void ResetErrorInfo();
        public delegate void DownloadErrorInfo(DownloadIssueType issue, string msg);
        public delegate void BundleDownloadComplete();
        public delegate void SimpleEvent();

        /// <summary>
        /// Members take implicit sequential values starting at zero, so no_error is the enum's
        /// default value. Inserting a member in the middle renumbers every later member, while
        /// appending at the end keeps the existing numbers.
        /// </summary>
        public enum DownloadIssueType
        {
            no_error,

            offline,
            language_update_failed,
            version_incomplete,
            bundle_version_not_found,
            bundle_version_json_failed,
            asset_failed,

            master_session_failed,
            master_id_failed,
            
            instance_account_failed,
            instance_session_failed,
            create_account_failed,

            master_account_failed,
            create_master_account_failed,
            registration_failed,
            login_failed,
            
            static_sync_failed,
            static_buff_failed,
            sync_failed,
            static_grid_failed,
            grid_failed,
            
            timeout,                            // general issue when server ping takes too long
            unknown,                            // Unassigned reason when e.g. processing the language  returns unhandled value                      
            
            unlink_device_id_failed,
            get_device_master_session_failed,
            get_device_instance_account_failed,
            get_social_master_session_failed,
            get_social_instance_account_failed,
            link_account_failed,

            get_live_ops_messages_failed,

            unlink_adhoc_id_failed,
            get_authentication_methods_for_account_failed,
            unlink_game_center_failed,
            get_social_authentication_methods_failed,

            settings_json_blob_download_failed,
        }

        /// <summary>
        /// NoneOrResolved comes first, so it is this enum's default value of zero.
        /// </summary>
        public enum ConnectivityIssueType
        {
            NoneOrResolved,
            NoInternet,                         // No Internet connection (anymore?)
            PlatformNotAvailable,               // Server not reachable
        }

        // Events used at startup
        private static ResetErrorInfo OnResetErrorInfoDelegate;
        /// <summary>
        /// Removing before adding keeps at most one copy of a handler: subscribing the same handler
        /// twice leaves a single entry, moved to the end of the invocation order. The other four
        /// events repeat this pattern.
        /// </summary>
        public static event ResetErrorInfo OnResetErrorInfo
        {
            add
            {
                OnResetErrorInfoDelegate -= value;
                OnResetErrorInfoDelegate += value;
            }
            remove
            {
                OnResetErrorInfoDelegate -= value;
            }
        }

        /// <summary>
        /// Handlers run synchronously on the caller's thread in subscription order. With none
        /// attached the call does nothing, and an exception from one handler stops the handlers
        /// after it.
        /// </summary>
        public static void TriggerResetErrorInfo()
        {
            if (OnResetErrorInfoDelegate != null)
            {
                OnResetErrorInfoDelegate();
            }
        }

        //--------------------
        private static DownloadErrorInfo OnDownloadErrorDelegate;
        public static event DownloadErrorInfo OnDownloadErrorInfo
        {
            add
            {
                OnDownloadErrorDelegate -= value;
                OnDownloadErrorDelegate += value;
            }
            remove
            {
                OnDownloadErrorDelegate -= value;
            }
        }

        /// <summary>
        /// issue and msg reach every attached handler unchanged, in subscription order.
        /// </summary>
        public static void TriggerDownloadErrorInfo(DownloadIssueType issue, string msg)
        {
            if (OnDownloadErrorDelegate != null)
            {
                OnDownloadErrorDelegate(issue, msg);
            }
        }
        
        //---------------------
        private static BundleDownloadComplete OnBundleDownloadCompleteDelegate;
        public static event BundleDownloadComplete OnBundleDownloadComplete
        {
            add
            {
                OnBundleDownloadCompleteDelegate -= value;
                OnBundleDownloadCompleteDelegate += value;
            }
            remove
            {
                OnBundleDownloadCompleteDelegate -= value;
            }
        }
        
        public static void TriggerBundleDownloadComplete()
        {
            if (OnBundleDownloadCompleteDelegate != null)
            {
                OnBundleDownloadCompleteDelegate();
            }
        }
        
        //---------------------
        private static SimpleEvent OnBeginStartupDownloadsDelegate;
        public static event SimpleEvent OnBeginStartupDownloads
        {
            add
            {
                OnBeginStartupDownloadsDelegate -= value;
                OnBeginStartupDownloadsDelegate += value;
            }
            remove
            {
                OnBeginStartupDownloadsDelegate -= value;
            }
        }

        public static void TriggerOnBeginStartupDownloads()
        {
            if (OnBeginStartupDownloadsDelegate != null)
            {
                OnBeginStartupDownloadsDelegate();
            }
        }
        
        //---------------------
        private static SimpleEvent OnRequestToLoadGame;
        /// <summary>
        /// Here the private field is named OnRequestToLoadGame and the public event carries the
        /// Delegate suffix, the reverse of the other events. Subscribe through
        /// OnRequestToLoadGameDelegate and fire through TriggerRequestToLoadGame.
        /// </summary>
        public static event SimpleEvent OnRequestToLoadGameDelegate
        {
            add
            {
                OnRequestToLoadGame -= value;
                OnRequestToLoadGame += value;
            }

            remove
            {
                OnRequestToLoadGame -= value;
            }
        }
        
        public static void TriggerRequestToLoadGame()
        {
            if (OnRequestToLoadGame != null)
            {
                OnRequestToLoadGame();
            }
        }
    }
}
