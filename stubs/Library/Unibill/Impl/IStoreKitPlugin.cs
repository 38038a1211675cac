// Stand-in for Unibill's IStoreKitPlugin (not the real library): no caller here calls a member, so it names the type only.
namespace Unibill.Impl
{
	/// <summary>
	/// The native StoreKit billing part that IRawBillingPlatformProvider supplies.
	/// </summary>
	public interface IStoreKitPlugin
	{
	}
}
