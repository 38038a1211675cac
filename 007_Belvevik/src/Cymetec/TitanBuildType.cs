namespace Cymetec
{
	/// <summary>
	/// Build type enum that are supported by Titan
	/// </summary>
	public enum TitanBuildType
	{
		/// <summary>
		/// Debug is 0, so an unset build type reads as Debug.
		/// </summary>
		Debug,
		Production,
		AdHoc
	}
}
