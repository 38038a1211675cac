/*
 * Abstract base whose one method sends a request and reports completion through a callback.
 */
namespace Belvevik.Server.Network
{
	internal abstract class IHttpClient
	{
		internal abstract void ExecuteRequest(HttpRequest request, OnRequestComplete callback);
	}
}
