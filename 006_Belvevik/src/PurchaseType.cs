/// <summary>
/// Sorts purchasable products into consumable, non-consumable or subscription.
/// </summary>
public enum PurchaseType	{Consumable, NonConsumable, Subscription}
