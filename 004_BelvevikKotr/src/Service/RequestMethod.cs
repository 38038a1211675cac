/*
 * Lists three request methods, GET, GET_ONLY and POST, implicitly numbered 0 to 2.
 */
namespace Belvevik.Kotr.Service
{
	public enum RequestMethod
    {
        GET,
        GET_ONLY,
        POST,
    }
}
