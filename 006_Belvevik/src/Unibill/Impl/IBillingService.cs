/*
 * Contract for a store-specific billing service: it is initialised with a callback object and then
 * asked to purchase, finish or restore transactions, report receipts and handle pending or
 * unverified transactions.
 */
namespace Unibill.Impl
{
	public interface IBillingService
	{
	
		void initialise(IBillingServiceCallback biller);
		void purchase(string item, string developerPayload);
		void finishTransaction (string transactionIdentifier);
		void restoreTransactions ();
		bool PaymentsEnabled ();
	bool hasReceipt (string forItem);
	string getReceipt (string forItem);
	void retryUnverifiedTransactions ();
	void finishAllPendingTransactions();
	void notifyUnityOfAllPendingTransactions ();
	void listUnverifiedTransactions();

	}

}
