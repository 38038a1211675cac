// Stand-in for Unibill's PurchasableItem (not the real library): a product as the store stand-in reports it.
/// <summary>
/// Id and LocalId are the product id it was defined with. The store stand-in holds no prices or
/// texts, so the localized strings stay null and the price 0; currency and country are the
/// device region's.
/// </summary>
public class PurchasableItem
{
	internal PurchasableItem(string id, string isoCurrencySymbol, string countryCode)
	{
		Id = id;
		LocalId = id;
		name = id;
		this.isoCurrencySymbol = isoCurrencySymbol;
		this.countryCode = countryCode;
	}

	public string Id { get; private set; }
	public string LocalId { get; private set; }
	public string name { get; private set; }
	public string localizedPriceString { get; private set; }
	public string localizedTitle { get; private set; }
	public string localizedDescription { get; private set; }
	public decimal priceInLocalCurrency { get; private set; }
	public string isoCurrencySymbol { get; private set; }
	public string countryCode { get; private set; }
}
