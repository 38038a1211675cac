// Stand-in for Unibill's IBillingServiceCallback (not the real library): no caller here calls a member, so it names the type only.
namespace Unibill.Impl
{
	/// <summary>
	/// The object a billing service reports its results to (see IBillingService.initialise).
	/// </summary>
	public interface IBillingServiceCallback
	{
	}
}
