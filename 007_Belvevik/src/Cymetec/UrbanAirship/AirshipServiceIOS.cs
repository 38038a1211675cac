/*
 * Fills the push-tag service role for iOS builds; both tag methods have empty bodies.
 */
using UnityEngine;

namespace Cymetec.UrbanAirship
{        
    public class AirshipServiceIOS: MonoBehaviour, IAirshipService
    {
        public void SetPushTag(string tagName) {
        }

        public void RemovePushTag(string tagName) {
        }
    }
}
