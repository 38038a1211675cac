namespace Cymetec
{
	/// <summary>
	/// Store the game is being downloaded from
	/// Used in payment like IAP events.
	/// </summary>
	public enum TitanStore
	{
		/// <summary>
		/// Same order as Store. Apple is 0, so an unset TitanStore reads as Apple.
		/// </summary>
		Apple,
		Google,
		Amazon
	}
}
