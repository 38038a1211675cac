// Stand-in for Unibill's UnibillError (not the real library): the error kinds the callers test Unibiller.Errors for.
public enum UnibillError
{
	STOREKIT_BILLING_UNAVAILABLE,
	MISMATCH_PRODUCTS_FROM_STORE,
	MISSING_PRODUCTS_FROM_INVENTORY
}
