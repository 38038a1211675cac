using System;

namespace Belvevik.Kotr.Events.UI
{
	/// <summary>
	/// UI Level Events
	/// </summary>
	internal class HUD
	{
		private static Action<bool> OnShowHideHUDDelegate;
		/// <summary>
		/// Raised when show hide  HUD
		/// </summary>
		public static event Action<bool> OnShowHideHUDEvent
		{
			add
			{
				// Removing first makes adding idempotent: a handler subscribed twice is still
				// invoked once per raise.
				OnShowHideHUDDelegate -= value;
				OnShowHideHUDDelegate += value;
			}
			remove
			{
				OnShowHideHUDDelegate -= value;
			}
		}

		public static void TriggerOnShowHideHUDEvent(bool show)
		{
			// Raising with no subscribers is a no-op rather than a null call.
			if (OnShowHideHUDDelegate != null)
			{
				OnShowHideHUDDelegate(show);
			}
		}
	}
}
