namespace Cymetec
{
	/// <summary>
	/// The version of Titan SDK.
	/// </summary>
	public static class SPSDKInfo
	{
        /// <summary>
        /// The version.
        /// </summary>
        public const string version = "2.1.7";
	}
}
