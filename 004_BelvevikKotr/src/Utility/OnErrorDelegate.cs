/*
 * Declares a generic success callback taking one item and an error callback taking a GSError.
 */
using Belvevik.Server.Api;
using Belvevik.Server.Core;

namespace Belvevik.Kotr.Utility
{
	public delegate void OnSuccess<T>(T item);
	public delegate void OnError(GSError error);

}
