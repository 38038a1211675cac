namespace Cymetec
{
	/// <summary>
	/// Enum for the different kinds of Ad type that might happen
	/// </summary>
	public enum AdType
	{
		/// <summary>
		/// None is 0, so an unset AdType reads as None.
		/// </summary>
		None,
		Banner,
		Interstitial,
		Incentivized,
		OfferWall
	}
}
