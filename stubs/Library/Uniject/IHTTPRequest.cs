// Stand-in for Uniject's IHTTPRequest (not the real library): no caller here calls a member, so it names the type only.
namespace Uniject
{
	/// <summary>
	/// The response of the last IURLFetcher request.
	/// </summary>
	public interface IHTTPRequest
	{
	}
}
