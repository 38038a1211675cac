// Stand-in for Unibill's PurchaseEvent (not the real library): a completed purchase as Unibiller.onPurchaseCompleteEvent reports it.
public class PurchaseEvent
{
	internal PurchaseEvent(PurchasableItem purchasedItem, string receipt, string transactionIdentifier)
	{
		PurchasedItem = purchasedItem;
		Receipt = receipt;
		TransactionIdentifier = transactionIdentifier;
	}

	public PurchasableItem PurchasedItem { get; private set; }
	public string Receipt { get; private set; }
	public string TransactionIdentifier { get; private set; }
}
