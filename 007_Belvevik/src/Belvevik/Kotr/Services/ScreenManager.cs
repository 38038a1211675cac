/*
 * Watches the screen and reports changes through Events.Screen. ScreenManager keeps a ScreenInfo
 * snapshot of resolution, fullscreen state and window size. Its owner must call Update regularly,
 * and each call compares a fresh snapshot with the stored one. A change in the UI scaling
 * preference sets a flag that makes the next Update fire the event even without a real change. The
 * fullscreen methods set the resolution and then poll at once.
 */
using System;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
	public struct ScreenInfo
	{
		public Resolution resolution;
		public bool fullscreen;
		public int screenWidth;
		public int screenHeight;

		public void UseCurrent()
		{
			this.resolution = Screen.currentResolution;
			this.fullscreen = Screen.fullScreen;
			this.screenWidth = Screen.width;
			this.screenHeight = Screen.height;
		}

		/// <summary>
		/// Two snapshots match only if all four fields are equal. A window resize alone, with the
		/// same resolution, still counts as a change.
		/// </summary>
		public bool Equals(ScreenInfo other)
		{
			return other.resolution.Equals(this.resolution) &&
				other.fullscreen == this.fullscreen &&
				other.screenHeight == this.screenHeight &&
				other.screenWidth == this.screenWidth;
		}

	}
	public class ScreenManager
	{
		/// <summary>
		/// Taking the snapshot here means the first Update fires only if the screen changed after
		/// construction.
		/// </summary>
		public ScreenManager()
		{
			UserPrefs.OnPlayerPrefChangedEvent += HandlePlayerPrefChanged;
			_screenInfo = new ScreenInfo();
			_screenInfo.UseCurrent();
		}
		
		/// <summary>
		/// Consumes the force flag, so a preference change causes exactly one forced event.
		/// </summary>
		public void Update()
		{
			PollScreenChange(_nextPollForcesUpdate);
			_nextPollForcesUpdate = false;
		}

		void HandlePlayerPrefChanged (string key)
		{
			if(String.Equals(key, UserPrefs.KEY_UI_SCALING))
			{
				//instead of reacting to this event directly, wait until next frame to apply it
				_nextPollForcesUpdate = true;
			}
		}

		/// <summary>
		/// On a change, or when forced, passes the old and new snapshots to listeners and then
		/// stores the new one. With force set, old and new can be equal.
		/// </summary>
		private void PollScreenChange(bool force = false)
		{
			ScreenInfo newScreenInfo = new ScreenInfo();
			newScreenInfo.UseCurrent();
			if(force || !_screenInfo.Equals(newScreenInfo))
			{
				Events.Screen.TriggerOnScreenSizeChange(_screenInfo, newScreenInfo);
				_screenInfo = newScreenInfo;
			}

		}

		private bool _nextPollForcesUpdate;
		private ScreenInfo _screenInfo;

		public void ChangeFullscreen(bool active)
		{
			// Turning fullscreen on when it is already on does nothing. Turning it off always
			// applies a 1024×768 window, whatever the current size.
			if(active && !Screen.fullScreen)
			{
				Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
				PollScreenChange();
			}
			else if(!active)
			{
				Screen.SetResolution(1024, 768, false);
				PollScreenChange();
			}
		}
		
		/// <summary>
		/// Flips the current fullscreen state through ChangeFullscreen, so leaving fullscreen also
		/// lands on 1024×768.
		/// </summary>
		public void ToggleFullscreenWithAspectRatio()
		{
			ChangeFullscreen(!Screen.fullScreen);
		}
	}
}
