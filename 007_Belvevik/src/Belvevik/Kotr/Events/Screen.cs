/*
 * Static relay for screen changes. TriggerOnScreenSizeChange hands the previous and the new
 * ScreenInfo to the handlers added through OnScreenSizeChangeDelegate, and it does nothing while
 * no handler is subscribed.
 */
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.Events
{
	class Screen
	{
		public delegate void OnScreenSizeChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo);
		static private OnScreenSizeChange _onScreenSizeChange;
		
		
		public static event OnScreenSizeChange OnScreenSizeChangeDelegate
		{
			add
			{
				_onScreenSizeChange += value;
			}
			remove
			{
				_onScreenSizeChange -= value;
			}
		}
		
		public static void TriggerOnScreenSizeChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo)
		{
			if(_onScreenSizeChange != null)
			{
				_onScreenSizeChange(oldScreenInfo, newScreenInfo);
			}
		}
	}
}
