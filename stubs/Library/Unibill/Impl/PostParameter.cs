// Stand-in for Unibill's PostParameter (not the real library): no caller here builds or reads one, so it names the type only.
namespace Unibill.Impl
{
	/// <summary>
	/// One form parameter of an IHTTPClient.doPost call.
	/// </summary>
	public class PostParameter
	{
	}
}
