/*
 * Holds one process-wide static event that fires when the reports list has been viewed. Listeners
 * attach and detach through the custom add and remove accessors, and TriggerReportsListViewedEvent
 * calls whatever is attached.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using UnityEngine;

namespace Belvevik.Kotr.Events
{
	public class ReportsListScreenEvents
	{
        public delegate void ReportsListViewedEvent();
        private static ReportsListViewedEvent OnReportsListViewedEventTriggered;
        public static event ReportsListViewedEvent ReportsListViewedEventTriggered
        {
            add
            {
                OnReportsListViewedEventTriggered += value;
            }
            remove
            {
                OnReportsListViewedEventTriggered -= value;
            }
        }

        public static void TriggerReportsListViewedEvent()
        {
            // The null check skips the call when no one is subscribed, because invoking a null
            // delegate would throw a NullReferenceException.
            if (OnReportsListViewedEventTriggered != null)
            {
                OnReportsListViewedEventTriggered();
            }
        }
	}
}
