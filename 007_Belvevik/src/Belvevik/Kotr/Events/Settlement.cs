/*
 * Holds two parameterless static settlement events, one for started and one for activated.
 * Listeners attach and detach through the event accessors. Any code can fire an event through its
 * Trigger method, which does nothing while no listener is attached.
 */
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Events {
	internal class Settlement {
		public delegate void SimpleEvent();
		
		private static SimpleEvent _onSettlementStarted;
		public static event SimpleEvent OnSettlementStarted {
			add { _onSettlementStarted += value; }
			remove { _onSettlementStarted -= value; }
		}
		
		private static SimpleEvent _onSettlementActivated;
		public static event SimpleEvent OnSettlementActivated {
			add { _onSettlementActivated += value; }
			remove { _onSettlementActivated -= value; }
		}

		public static void TriggerOnSettlementStarted() {
			if (_onSettlementStarted != null) _onSettlementStarted();
		}
		
		public static void TriggerOnSettlementActivated() {
			if (_onSettlementActivated != null) _onSettlementActivated();
		}
	}
}
