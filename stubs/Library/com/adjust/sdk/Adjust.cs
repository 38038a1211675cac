// Stand-in for adjust's Adjust (not the real library): start and trackEvent; no attribution server stands in here, so events are dropped once checked.
using UnityEngine;

namespace com.adjust.sdk
{
    public static class Adjust
    {
        private static AdjustConfig _config;

        public static void start(AdjustConfig adjustConfig)
        {
            if (adjustConfig == null || string.IsNullOrEmpty(adjustConfig.appToken))
            {
                Debug.LogWarning("Adjust: missing app token, not started");
                return;
            }
            _config = adjustConfig;
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (_config == null)
            {
                Debug.LogWarning("Adjust: not started, event " + (adjustEvent == null ? null : adjustEvent.eventToken) + " dropped");
            }
        }
    }
}
