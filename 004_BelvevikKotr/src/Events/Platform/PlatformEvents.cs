/*
 * A single static platform-error event. Its delegate starts as an empty handler, so the internal
 * trigger can invoke it directly, and subscriptions are kept unique by removing before adding.
 */
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Events.Platform
{
	public class PlatformEvents
	{
		public delegate void PlatformErrorEvent (KOTRError error);
		private static PlatformErrorEvent PlatformErrorDelegate = delegate(KOTRError a) { };
		public static event PlatformErrorEvent OnPlatformError
		{
			add { PlatformErrorDelegate -= value; PlatformErrorDelegate += value;}
			remove { PlatformErrorDelegate -= value;}
		}

		internal static void TriggerPlatformError (KOTRError error)
		{
			PlatformErrorDelegate(error);
		}
	}
}
