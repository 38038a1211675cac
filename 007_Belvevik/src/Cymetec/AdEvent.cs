namespace Cymetec
{
	/// <summary>
	/// Public enum for AD_EVENT - the different targets that ad messages may have to facilitate
	/// testing of all ads implementations and network connectivity for ads
	/// </summary>
	public enum AdEvent
	{
		/// <summary>
		/// Numbered implicitly from 0, so reordering or inserting members renumbers every later
		/// one.
		/// </summary>
		LoadRequest,
		Loaded,
		LoadFailure,
		ShowRequest,
		Shown,
		ShowFailure,
		Dismissed,
		Click,
		LeaveApp,
		Impression,
		NetworkConfigured,
		NetworkConfigureFailure
	}
}
