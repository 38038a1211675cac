using UnityEngine;

namespace TitanAnalytics
{
	/// <summary>
	/// A separate type from the Cymetec one, so each catch clause matches only its own exception.
	/// </summary>
	public class TitanInvalidExtraInfoTypeException : UnityException
	{
		public TitanInvalidExtraInfoTypeException()
			: base()
		{
		}
		
		public TitanInvalidExtraInfoTypeException(string message)
			: base(message)
		{
		}
	}
	
}
