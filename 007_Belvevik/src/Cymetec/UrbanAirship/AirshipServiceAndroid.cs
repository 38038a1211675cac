/*
 * Passes push-tag add and remove requests to a Java singleton through Unity's JNI bridge, so tags
 * are handled by the Java side rather than in C#.
 */
using UnityEngine;

namespace Cymetec.UrbanAirship
{        
    public class AirshipServiceAndroid: MonoBehaviour, IAirshipService
    {
        private AndroidJavaObject cymetecPlatformSingleton;

        private AndroidJavaObject CymetecPlatformSingleton {
            get {
                // The static getInstance call on the Java CymetecPlatform class runs on the first
                // tag request only; each later request reuses the cached object.
                if (cymetecPlatformSingleton == null) {
                    var pluginClass = new AndroidJavaClass("com.cymetec.platform.CymetecPlatform");
                    cymetecPlatformSingleton = pluginClass.CallStatic<AndroidJavaObject>("getInstance");
                }
                return cymetecPlatformSingleton;
            }
        }

        public void SetPushTag(string tagName) {
            CymetecPlatformSingleton.Call("setPushTag", tagName);
        }

        public void RemovePushTag(string tagName) {
            CymetecPlatformSingleton.Call("removePushTag", tagName);
        }
        
        private void Start() {

        }
    }
}
