/*
 * Unity exception type whose two constructors only forward to UnityException.
 */
using UnityEngine;

namespace Cymetec
{
	public class NotInitializedException : UnityException
	{
		public NotInitializedException()
			: base()
		{
		}
		
		public NotInitializedException(string message)
			: base(message)
		{
		}
	}
	
}
