/*
 * Static event hub for the login defense report: handlers attach through
 * LoginReportViewedEventTriggered, and TriggerLoginReportViewedEvent calls all of them at once.
 */
namespace Belvevik.Kotr.Events
{
    public class LoginDefenseReportScreenEvents
    {
        public delegate void LoginReportViewedEvent();

        private static LoginReportViewedEvent OnLoginReportViewedEventTriggered;
        public static event LoginReportViewedEvent LoginReportViewedEventTriggered
        {
            add { OnLoginReportViewedEventTriggered += value; }
            remove { OnLoginReportViewedEventTriggered -= value; }
        }

        public static void TriggerLoginReportViewedEvent()
        {
            // Invoking a null delegate throws, so when nothing has subscribed the trigger simply
            // does nothing.
            if (OnLoginReportViewedEventTriggered != null)
            {
                OnLoginReportViewedEventTriggered();
            }
        }
    }
}
