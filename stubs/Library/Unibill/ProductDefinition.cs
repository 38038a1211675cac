// Stand-in for Unibill's ProductDefinition (not the real library): the product id and purchase type handed to Unibiller.Initialise.
public class ProductDefinition
{
	public ProductDefinition(string platformSpecificId, PurchaseType type)
	{
		PlatformSpecificId = platformSpecificId;
		Type = type;
	}

	public string PlatformSpecificId { get; private set; }
	public PurchaseType Type { get; private set; }
}
