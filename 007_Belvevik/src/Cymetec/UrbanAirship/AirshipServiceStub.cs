/*
 * Serves as the fallback service when the platform is neither Android nor iOS: every push-tag and
 * local-notification request is written to the Unity log and otherwise ignored, so callers run
 * unchanged.
 */
using UnityEngine;

namespace Cymetec.UrbanAirship
{        
    public class AirshipServiceStub: MonoBehaviour, IAirshipService
    {
        public void SetPushTag(string tagName) {
            Debug.Log ("Ignoring SetTag " + tagName);
        }

        public void RemovePushTag(string tagName) {
            Debug.Log ("Ignoring RemoveTag " + tagName);
        }

        public void TryToApproveNotifications() {
            Debug.Log ("Ignoring TryToApproveNotifications");
        }

        public void ScheduleLocalPushNotification(string msg, int secondsUntilShown) {
            Debug.Log ("Ignoring ScheduleLocalNotification");
        }

        public void ClearLocalPushNotifications() {
            Debug.Log ("Ignoring ClearLocalNotifications");
        }
    }
}
