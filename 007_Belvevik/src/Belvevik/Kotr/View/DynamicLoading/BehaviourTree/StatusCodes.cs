namespace Belvevik.Shared.Server {
	/// <summary>
	/// Result codes that the accounts service hands to its completion events: 200 on success,
	/// otherwise the platform server's error code.
	/// </summary>
	public static class StatusCodes {
		public const int Success = 200;
		/// <summary>The platform server's "user name not found" error.</summary>
		public const int InvalidUser = 12;
		/// <summary>The platform server's "account banned" error.</summary>
		public const int DeviceAccountBlackListed = 20;
	}
}
