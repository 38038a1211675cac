namespace Cymetec
{
	/// <summary>
	/// Enum values for gender
	/// </summary>
	public enum Gender
	{
		/// <summary>
		/// Unknown is 0, so an unset Gender reads as Unknown.
		/// </summary>
		Unknown,
		Male,
		Female,
		Other
	}
}
