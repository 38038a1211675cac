using Cymetec;

namespace Cymetec.UrbanAirship
{
	/// <summary>
	/// Service to Consume Push messages from urban ship and other accociated services
	/// </summary>
	public interface IAirshipService
	{
		/// <summary>
		/// Sets the push tag.
		/// </summary>
		/// <param name="tagName">Tag name.</param>
		void SetPushTag(string tagName);
		
		/// <summary>
		/// Removes the push tag.
		/// </summary>
		/// <param name="tagName">Tag name.</param>
		void RemovePushTag(string tagName);
	}
}
