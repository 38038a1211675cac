/*
 * Declares a callback that takes one HttpResponse and returns nothing.
 */
namespace Belvevik.Server.Network
{
	internal delegate void OnRequestComplete (HttpResponse response);
}
