/*
 * Static battle events: two parameterless ones built on GameEvents.VoidEvent, and four that pass a
 * Notification through NotificationEvents.NotificationEvent. Every backing delegate starts as an
 * empty anonymous method, so the internal triggers can call Invoke without a null check. Every add
 * accessor removes the handler before adding it, so each handler is registered at most once. Only
 * code in this assembly can raise these events, because the triggers are internal.
 */
using Belvevik.Kotr.Model;


namespace Belvevik.Kotr.Events.Server
{
	public class BattleEvents
	{
		
		/// <summary>
		/// The empty initial handlers keep these fields non-null even after every subscriber
		/// unsubscribes.
		/// </summary>
		private static GameEvents.VoidEvent BattleCreatedDelegate = delegate {};
		private static GameEvents.VoidEvent BattleReportsReceivedDelegate = delegate {};

        /// <summary>
        /// These four events pass their Notification argument to subscribers unchanged.
        /// </summary>
        private static NotificationEvents.NotificationEvent OnBattleCompleteDelegate = delegate(Notification a) {};
        private static NotificationEvents.NotificationEvent AttackDetectedDelegate = delegate(Notification a) { };
        private static NotificationEvents.NotificationEvent TileOccupiedDelegate = delegate(Notification a) { };
        private static NotificationEvents.NotificationEvent TileLostDelegate = delegate(Notification a) { };

		public static  event GameEvents.VoidEvent OnBattleCreated
		{
			add { BattleCreatedDelegate -= value; BattleCreatedDelegate += value;}
			remove { BattleCreatedDelegate -= value;}
		}
		public static  event GameEvents.VoidEvent OnBattleReportsReceived
		{
			add { BattleReportsReceivedDelegate -= value; BattleReportsReceivedDelegate += value;}
			remove { BattleReportsReceivedDelegate -= value;}
		}
		/// <summary>
		/// Remove-then-add means subscribing the same handler twice still produces one call per
		/// trigger.
		/// </summary>
		public static event NotificationEvents.NotificationEvent OnBattleComplete
        {
            add { OnBattleCompleteDelegate -= value; OnBattleCompleteDelegate += value; }
            remove { OnBattleCompleteDelegate -= value; }
        }
        public static event NotificationEvents.NotificationEvent OnAttackDetected
        {
            add { AttackDetectedDelegate -= value; AttackDetectedDelegate += value; }
            remove { AttackDetectedDelegate -= value; }
        }
        public static event NotificationEvents.NotificationEvent OnTileOccupied
        {
            add { TileOccupiedDelegate -= value; TileOccupiedDelegate += value; }
            remove { TileOccupiedDelegate -= value; }
        }
        public static event NotificationEvents.NotificationEvent OnTileLost
        {
            add { TileLostDelegate -= value; TileLostDelegate += value; }
            remove { TileLostDelegate -= value; }
        }

		// Internal method to broadcast battle created
		internal static void TriggerBattleCreated()
		{
			BattleCreatedDelegate.Invoke();
		}
		
        /// <summary>
        /// The note is forwarded as given; this method does not check it for null.
        /// </summary>
        internal static void TriggerBattleComplete(Notification note)
        {
            OnBattleCompleteDelegate.Invoke(note);
        }
        internal static void TriggerAttackDetected(Notification note)
        {
            AttackDetectedDelegate.Invoke(note);
        }
        internal static void TriggerTileOccupied(Notification note)
        {
            TileOccupiedDelegate.Invoke(note);
        }
        internal static void TriggerTileLost(Notification note)
        {
            TileLostDelegate.Invoke(note);
        }
	}
}
