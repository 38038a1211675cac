/*
 * Unity exception type with no data of its own; both constructors pass straight to UnityException.
 */
using UnityEngine;

namespace Cymetec
{
	public class InvalidExtraInfoTypeException : UnityException
	{
		public InvalidExtraInfoTypeException()
			: base()
		{
		}
		
		public InvalidExtraInfoTypeException(string message)
			: base(message)
		{
		}
	}
	
}
