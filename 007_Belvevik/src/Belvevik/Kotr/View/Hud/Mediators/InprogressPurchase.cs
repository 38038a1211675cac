/*
 * Holds a purchase's price, transaction id and product id as strings.
 */
namespace Belvevik.Kotr.View.Hud.Mediators
{
    internal struct InprogressPurchase
    {
        public string decimalPrice;
        public string transactionIdentifier;
        public string productId;
    }
}
