/*
 * Static reload hook: listeners added through ReloadEventTriggered all run when any code calls
 * TriggerReloadEvent, which passes no sender or arguments.
 */
using Belvevik.Kotr.Events;

namespace Belvevik.Kotr.Events
{
    public class ClientSingletonEvents
    {
        private static ReloadTriggeredEvent OnReloadEventTriggered;
        public delegate void ReloadTriggeredEvent();
        
        public static event ReloadTriggeredEvent ReloadEventTriggered
        {
            add
            {
                OnReloadEventTriggered += value;
            }
            remove
            {
                OnReloadEventTriggered -= value;
            }
        }

        public static void TriggerReloadEvent()
        {
            // With no subscribers the backing delegate is null, so the call is skipped instead of
            // throwing.
            if (OnReloadEventTriggered != null)
                OnReloadEventTriggered();
        }
    }
}
