/*
 * Keeps two static parameterless events, world map activation and region change, each stored in a
 * private delegate field that its public Trigger method invokes.
 */
namespace Belvevik.Kotr.Events {
	/// <summary>
	/// Static world map events, raised by WorldMapManager; triggering with no subscribers does
	/// nothing.
	/// </summary>
	internal class WorldMap {
		public delegate void SimpleEvent();

		private static SimpleEvent _onWorldMapActivated;
		public static event SimpleEvent OnWorldMapActivated {
			add { _onWorldMapActivated += value; }
			remove { _onWorldMapActivated -= value; }
		}

		private static SimpleEvent _onRegionChanged;
		public static event SimpleEvent OnRegionChanged {
			add { _onRegionChanged += value; }
			remove { _onRegionChanged -= value; }
		}

		public static void TriggerOnWorldMapActivated() {
			// The field is null until a handler is added, and again once the last one is removed.
			if (_onWorldMapActivated != null) _onWorldMapActivated();
		}

		public static void TriggerOnRegionChanged() {
			if (_onRegionChanged != null) _onRegionChanged();
		}
	}
}
