// Stand-in for Unibill's IRawGooglePlayInterface (not the real library): no caller here calls a member, so it names the type only.
namespace Unibill.Impl
{
	/// <summary>
	/// The native Google Play billing part that IRawBillingPlatformProvider supplies.
	/// </summary>
	public interface IRawGooglePlayInterface
	{
	}
}
