using UnityEngine;

namespace TitanAnalytics
{
	/// <summary>
	/// A separate type from the Cymetec one, so each catch clause matches only its own exception.
	/// </summary>
	public class TitanNotInitializedException : UnityException
	{
		public TitanNotInitializedException()
			: base()
		{
		}
		
		public TitanNotInitializedException(string message)
			: base(message)
		{
		}
	}
	
}
