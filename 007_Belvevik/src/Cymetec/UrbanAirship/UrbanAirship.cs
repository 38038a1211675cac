using System;
using UnityEngine;

namespace Cymetec.UrbanAirship
{
    /// <summary>
    /// Single long-lived entry point for push tags and for deep link, promo and channel callbacks.
    /// </summary>
    public class UrbanAirship : MonoBehaviour, IAirshipService
    {
        public event Action<Uri> OnDeepLinkRequested;
        public event Action OnPromoShown;

        private static UrbanAirship instance;
        private IAirshipService service;

        /// <summary>
        /// First access creates a GameObject named "Promo" holding this component and the platform's
        /// service (Android's, iOS's, else the stub), and keeps it across scene loads.
        /// </summary>
        public static UrbanAirship Instance {
            get {
                if (instance == null) {
                    Type serviceType = Application.platform == RuntimePlatform.Android ? typeof(AirshipServiceAndroid)
                        : Application.platform == RuntimePlatform.IPhonePlayer ? typeof(AirshipServiceIOS) : typeof(AirshipServiceStub);
                    // Create the GameObject with reference to this script, add the script to that GameObject.
                    var ob = new GameObject("Promo", typeof(UrbanAirship), serviceType);

                    // Create a reference to this script and set its memeber reference to itself.
                    instance = ob.GetComponent<UrbanAirship>();
                    // The service must be set before any tag call, otherwise SetPushTag and
                    // RemovePushTag fail on a null reference.
                    instance.service = (IAirshipService)ob.GetComponent(serviceType);

                    // Dont destroy objects instance from scene to scene.
                    DontDestroyOnLoad(ob);
                }
                return instance;
            }
        }

        public void SetPushTag(string tagName) {
            service.SetPushTag(tagName);
        }

        public void RemovePushTag(string tagName) {
            service.RemovePushTag(tagName);
        }

        /// <summary>
        /// A string that cannot be parsed as a URI is logged as a warning and dropped, so listeners
        /// only ever receive a parsed Uri. With no listeners nothing is parsed and the raw string
        /// is only logged.
        /// </summary>
        public void HandleDeepLink(string args) {
            if (OnDeepLinkRequested != null) {
                Uri uri = null;
                try{
                    uri = new Uri(args);
                }catch(Exception e){
                    SPLogger.LogWarning("Failed to parse deep link uri ["+args+"]: "+e);
                }

                if(uri!=null) {
                    OnDeepLinkRequested(uri);
                }
            } else {
                SPLogger.Log("Received request for deep link with no listeners: " + args);
            }
        }

        /// <summary>
        /// Does nothing when nobody is subscribed.
        /// </summary>
        public void HandlePromoShown() {
            if (OnPromoShown != null) {
                OnPromoShown();
            }
        }

        /// <summary>
        /// A null channel id is ignored and never tracked.
        /// </summary>
        public void HandleAirshipChannelRegistered(string channelId) {
            if(channelId!=null) {
                CymetecPlatform.Instance.TrackAirshipChannel(channelId);
            }
        }
    }
}
