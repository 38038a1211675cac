// Stand-in for Unibill's PurchasableItem (not the real library): a product as the store stand-in reports it.
/// <summary>
/// Id and LocalId are the product id it was defined with. The store stand-in holds no texts, so the
/// title and description stay null; a priced product shows its price with the store's currency
/// ("0.99 USD"), one without has price 0 and no price string.
/// </summary>
public class PurchasableItem
{
	internal PurchasableItem(string id, string isoCurrencySymbol, string countryCode, decimal? price)
	{
		Id = id;
		LocalId = id;
		name = id;
		this.isoCurrencySymbol = isoCurrencySymbol;
		this.countryCode = countryCode;
		priceInLocalCurrency = price ?? 0m;
		localizedPriceString = price == null ? null : price.Value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " " + isoCurrencySymbol;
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
