namespace Cymetec
{
	/// <summary>
	/// The types of events that can be sent via Titan.
	/// </summary>
	public enum AnalyticsEventType
	{
		/// <summary>
		/// Game is 0, so an unset event type reads as Game.
		/// </summary>
		Game,
		DeviceProperty,
		UnregisterDeviceProperty,
		ClearDeviceProperties,
		ABTest,
		Business,
		Advertisement,
		Error,
		Custom
	}
}
