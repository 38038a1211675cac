/*
 * Exception type that only passes its message to the base Exception.
 */
using System;

namespace Belvevik.Kotr.Model
{
	public class InsufficientResourcesException : Exception
	{
		public InsufficientResourcesException (string msg) : base(msg)
		{
			
		}	
	}

}
