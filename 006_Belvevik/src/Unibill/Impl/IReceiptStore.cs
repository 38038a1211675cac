/*
 * Looks up item receipts and purchasable items by id from a file bundle.
 */
namespace Unibill.Impl {

	public interface IReceiptStore
	{
		
		bool hasItemReceiptForFilebundle (string id);

		string getItemReceiptForFilebundle (string id);

		PurchasableItem getItemFromFileBundle (string id);

	}

}
