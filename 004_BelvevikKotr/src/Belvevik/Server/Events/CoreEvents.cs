/*
 * Global static events that RequestDispatcher raises after a response carries a server error or a
 * network error.
 */
using Belvevik.Server.Api;

namespace Belvevik.Server.Events
{
	public class CoreEvents
	{
		public delegate void GSRequestErrorEvent(GSError error);
		public delegate void GSNetworkErrorEvent(GSError error);

        public static event GSRequestErrorEvent OnGSRequestrError
        {
            add
            {
                // Removing before adding means that subscribing the same handler twice still
                // leaves a single subscription.
                OnGSRequestrErrorDelegate -= value;
                OnGSRequestrErrorDelegate += value;
            }
            remove
            {
                OnGSRequestrErrorDelegate -= value;
            }
        }

        /// <summary>
        /// Starts as a no-op handler, so triggering the event with no subscribers never invokes a
        /// null delegate.
        /// </summary>
        private static GSRequestErrorEvent OnGSRequestrErrorDelegate = (GSError a) => { };

        public static event GSNetworkErrorEvent OnGSNetworkError
        {
            add
            {
                GSNetworkErrorDelegate -= value;
                GSNetworkErrorDelegate += value;
            }
            remove
            {
                GSNetworkErrorDelegate -= value;
            }
        }

        private static GSNetworkErrorEvent GSNetworkErrorDelegate = (GSError a) => { };

        internal static void TriggerGSRequestError(GSError error)
        {
            OnGSRequestrErrorDelegate(error);
        }

        internal static void TriggerGSNetworkError(GSError error)
        {
            GSNetworkErrorDelegate(error);
        }
	}
}
