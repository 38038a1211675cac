namespace com.adjust.sdk
{
	/// <summary>
	/// C# interface abstraction of all Android & iOs native Adjust SDK calls.
	/// </summary>
	public interface IAdjust
	{
		/// <summary>
		/// Start Adjust with a Config File. Checks Configs type present for 
		/// Callback id - for tracking purposes
		/// </summary>
		void start(AdjustConfig adjustConfig);

		/// <summary>
		/// Track a particular event with a event toek.
		/// </summary>
		void trackEvent(AdjustEvent adjustEvent);

		/// <summary>
		/// Track the feature of holding the application from background and resume it back
		/// on focuss
		/// </summary>
		void onResume();

		/// <summary>
		/// Track the feature of holding the application from focus and 
		/// pushing it to background and resume it back
		/// on focus back
		/// </summary>
		void onPause();

		/// <summary>
		/// Enable the application and all its features
		/// </summary>
		/// <param name="enabled">If set to <c>true</c> enabled.</param>
		void setEnabled(bool enabled);

		/// <summary>
		/// Is the current context enabled with all its features
		/// </summary>
		bool isEnabled();

		/// <summary>
		/// Put the SDK into offline mode where the analytics are not sent
		/// Used in switching of tracking system for analytics
		/// </summary>
		void setOfflineMode(bool enabled);
	}
}
