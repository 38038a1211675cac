/*
 * A static alliance-updated event using the parameterless GameEvents.VoidEvent. An empty default
 * handler lets the internal trigger invoke it without a null check.
 */
namespace Belvevik.Kotr.Events.Server
{
	public class AllianceEvents
	{
		private static GameEvents.VoidEvent AllianceUpdatedDelegate = delegate { };
		public static event GameEvents.VoidEvent OnAllianceUpdate
		{
			add { AllianceUpdatedDelegate -= value; AllianceUpdatedDelegate += value; }
			remove { AllianceUpdatedDelegate -= value; }
		}
		
		internal static void TriggerAllianceUpdate()
		{
			AllianceUpdatedDelegate();
		}
	}
}
