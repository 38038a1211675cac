namespace Cymetec
{
	/// <summary>
	/// The priority of an event.
	/// </summary>
	public enum AnalyticsEventPriority
	{
		/// <summary>
		/// Numbered from 0, so comparing as ints gives Low &lt; Medium &lt; High.
		/// </summary>
		Low,
		Medium,
		High
	}
}
