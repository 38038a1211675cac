// Stand-in for Uniject's IUtil (not the real library): no caller here calls a member, so it names the type only.
namespace Uniject
{
	/// <summary>
	/// The platform helper that IRawBillingPlatformProvider builds its HTTP client from.
	/// </summary>
	public interface IUtil
	{
	}
}
