/*
 * Supplies Google Play and StoreKit interfaces, a level-load listener and an HTTP client.
 */
using Uniject;

namespace Unibill.Impl
{

    public interface IRawBillingPlatformProvider
	{

		IRawGooglePlayInterface getGooglePlay();

		IStoreKitPlugin getStorekit();

		ILevelLoadListener getLevelLoadListener();

		IHTTPClient getHTTPClient (IUtil util);

	}

}
