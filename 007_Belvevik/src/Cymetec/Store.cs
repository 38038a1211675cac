namespace Cymetec
{
	/// <summary>
	/// Store values that are allowed by Titan for the in game IAPs.
	/// </summary>
	public enum Store
	{
		/// <summary>
		/// Apple is 0, so an unset Store reads as Apple; there is no "none" member.
		/// </summary>
		Apple,
		Google,
		Amazon
	}
}
