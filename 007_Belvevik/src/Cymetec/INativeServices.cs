namespace Cymetec
{
    /// <summary>
    /// Describes the interace for native service object, - which contain methods for
    /// local push notifications, crash reporting and the Hockey SDK user id
    /// </summary>
	public interface INativeServices
	{
		/// <summary>
		/// Try to approve the notifications
		/// </summary>
		void TryToApproveNotifications();

		/// <summary>
		/// Schedule the notifications
		/// </summary>
		void ScheduleLocalPushNotification(string msg, int secondsUntilShown);

		/// <summary>
		/// Clear the alerts
		/// </summary>
		void ClearLocalPushNotifications();

		/// <summary>
		/// Crash the app
		/// </summary>
		void Crash();

		/// <summary>
		/// set the user id in the hockey sdk
		/// </summary>
		void SetHockeyAppUserId(string id);

		/// <summary>
		/// Get the crash summary
		/// </summary>
		string GetExistingCrashSummary();
	}
}
