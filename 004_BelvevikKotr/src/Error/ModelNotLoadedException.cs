/*
 * An exception type that carries only a message, which it passes straight to Exception.
 */
using System;

namespace Belvevik.Kotr.Error
{
	public class ModelNotLoadedException : Exception
	{
		public ModelNotLoadedException(String msg): base (msg)
		{
			
		}
	}
}
