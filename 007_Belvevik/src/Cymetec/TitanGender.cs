namespace Cymetec
{
	/// <summary>
	/// Enum values for the Gender with which user would be registered on Titan for a given user.
	/// </summary>
	public enum TitanGender
	{
		/// <summary>
		/// Same members and order as Gender, so int casts between them agree.
		/// </summary>
		Unknown,
		Male,
		Female,
		Other
	}
}
