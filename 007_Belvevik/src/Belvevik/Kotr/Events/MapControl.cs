using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.Events
{
	/// <summary>
	/// Static hub for world map events. Subscribers are held in static fields, so they stay
	/// attached until removed or until ClearAll resets them.
	/// </summary>
	class MapControl
	{
		public delegate void SimpleBoolEvent(bool value);
		private static SimpleBoolEvent OnFreezeUserMapInteractionDelegate;
		public static event SimpleBoolEvent OnFreezeUserMapInteraction
		{
			add
			{
				// Removing before adding keeps each handler subscribed at most once, so
				// subscribing twice still gives one call per trigger; every event below follows
				// the same pattern.
				OnFreezeUserMapInteractionDelegate -= value;
				OnFreezeUserMapInteractionDelegate += value;
			}
			remove
			{
				// Removing a handler that was never added leaves the list unchanged.
				OnFreezeUserMapInteractionDelegate -= value;
			}
		}
		private static SimpleBoolEvent OnFreezeCodeMapInteractionDelegate;
		public static event SimpleBoolEvent OnFreezeCodeMapInteraction
		{
			add
			{
				OnFreezeCodeMapInteractionDelegate -= value;
				OnFreezeCodeMapInteractionDelegate += value;
			}
			remove
			{
				OnFreezeCodeMapInteractionDelegate -= value;
			}
		}
		public delegate void SimpleMapPointEvent(MapPoint point);
		private static SimpleMapPointEvent OnTileTappedDelegate;
		public static event SimpleMapPointEvent OnTileTapped 
		{
			add 
			{
				OnTileTappedDelegate -= value;
				OnTileTappedDelegate += value;
			}
			remove 
			{
				OnTileTappedDelegate -= value;
			}
		}
		public delegate void SimpleFloatEvent (float zoom);
		private static SimpleFloatEvent OnZoomChangeDelegate;

		/// <summary>
		/// zoom scale will change continuously, if the camaera has moved with zoom (pinch zoom for example)
		/// we won't get an OnTargetReach event but we wiill be notified with this event of the current zoom
		/// </summary>
		public static event SimpleFloatEvent OnZoomChange 

		{
			add 
			{
				
				OnZoomChangeDelegate -= value;
				OnZoomChangeDelegate += value;
			}
			remove 
			{
				OnZoomChangeDelegate -= value;
			}
		}

		public delegate void SimpleEvent();
		private static SimpleEvent OnTargetReachedDelegate;


		/// <summary>
		/// because we will abort click/double click/pan gesture if pinch gesture will be started
		/// we need some confirmation, that the last straogy/zoom event is finished
		/// we don't want to store targetposition/zoom and reapply them after reaching a target
		/// use this event, to get notified if our camera is reach his destination
		/// </summary>
		public static event SimpleEvent OnTargetReached 
		{
			add 
			{
				OnTargetReachedDelegate -= value;
				OnTargetReachedDelegate += value;
			}
			remove 
			{
				OnTargetReachedDelegate -= value;
			}
		}

		public delegate void SimpleMapRectEvent(MapRect rect);

		private static SimpleMapRectEvent OnWorldTileSpaceRectChangeDelegate;
		public static event SimpleMapRectEvent OnWorldTileSpaceRectChange 
		{
			add 
			{
				OnWorldTileSpaceRectChangeDelegate -= value;
				OnWorldTileSpaceRectChangeDelegate += value;
			}
			remove 
			{
				OnWorldTileSpaceRectChangeDelegate -= value;
			}
		}

		/// <summary>
		/// Uses the same delegate type as OnTileTapped but keeps its own separate subscriber list.
		/// </summary>
		private static SimpleMapPointEvent OnCoordsInRealmChangedDelegate;
		public static event SimpleMapPointEvent OnCoordsInRealmChanged 
		{
			add 
			{
				OnCoordsInRealmChangedDelegate -= value;
				OnCoordsInRealmChangedDelegate += value;
			}
			remove 
			{
				OnCoordsInRealmChangedDelegate -= value;
			}
		}

		/// <summary>
		/// Invoking a null delegate throws, so every trigger checks for subscribers first. Handlers
		/// run synchronously in subscription order, and one that throws stops the rest from
		/// running.
		/// </summary>
		public static void TriggerFreezeUserMapInteraction(bool freeze)
		{
			if (OnFreezeUserMapInteractionDelegate != null) {
				OnFreezeUserMapInteractionDelegate (freeze);
			}
		}

		public static void TriggerFreezeCodeMapInteraction(bool freeze)
		{
			if (OnFreezeCodeMapInteractionDelegate != null){
				OnFreezeCodeMapInteractionDelegate (freeze);
			}
		}

		public static void TriggerOnTileTapped(MapPoint point)
		{
			if (OnTileTappedDelegate != null) {
				OnTileTappedDelegate (point);
			}
		}

		public static void TiggerCoordsInRealmChanged(MapPoint point)
		{
			if (OnCoordsInRealmChangedDelegate != null) {
				OnCoordsInRealmChangedDelegate (point);
			}
		}

		public static void TriggerOnZoomChange(float zoom)
		{
			if (OnZoomChangeDelegate != null) {
				OnZoomChangeDelegate (zoom);
			}
		}

		public static void TriggerOnTargetReached()
		{
			if (OnTargetReachedDelegate != null) {
				OnTargetReachedDelegate ();
			}
		}

		public static void TriggerWorldTileSpaceRectChange(MapRect rect)
		{
			if (OnWorldTileSpaceRectChangeDelegate != null) {
				OnWorldTileSpaceRectChangeDelegate (rect);
			}
		}

		/// <summary>
		/// Nulls the backing fields listed below, dropping every subscriber of those events at
		/// once.
		/// </summary>
		public static void ClearAll()
		{
			OnWorldTileSpaceRectChangeDelegate = null;
			OnCoordsInRealmChangedDelegate = null;
			OnFreezeCodeMapInteractionDelegate = null;
			OnFreezeUserMapInteractionDelegate = null;
			OnTargetReachedDelegate = null;
			OnZoomChangeDelegate = null;
			OnTileTappedDelegate = null;
		}
	}
}
