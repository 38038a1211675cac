/*
 * Relays military-screen view-mode changes through static state. Callers subscribe and unsubscribe
 * through OnViewModeChangedDelegate, which edits one private multicast delegate.
 * TriggerOnViewModeChanged passes the new view to every current subscriber.
 */
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Lumberjack;
using Belvevik.Shared;

namespace Belvevik.Kotr.Events
{
    internal class MilitaryScreenEvent
    {
        private static OnViewModeChanged _onViewModeChanged;

        public static event OnViewModeChanged OnViewModeChangedDelegate
        {
            add
            {
                _onViewModeChanged += value;
            }

            remove
            {
                _onViewModeChanged -= value;
            }
        }

        public delegate void OnViewModeChanged(MilitaryScreen.View viewMode);

        public static void TriggerOnViewModeChanged(MilitaryScreen.View viewMode)
        {
            // Invoking a null delegate throws, so firing with no subscribers is a no-op.
            if (_onViewModeChanged != null)
            {
                _onViewModeChanged( viewMode );
            }
        }
    }
}
