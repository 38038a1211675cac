/*
 * Tolerance levels numbered 0 to 2; these types are separate from the seconds-valued enums nested
 * in HttpRequest.
 */
namespace Belvevik.Kotr.Controller
{
	public enum RequestTimeoutTolerance {FAST = 0, MED, LONG};
	public enum RequestRetryTolerance {FAST = 0, MED, LONG};
}
