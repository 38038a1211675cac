/*
 * One purchasable resource package. Only code in this assembly can create it or set its values.
 */
namespace Belvevik.Kotr.Model
{
    public class ResourcePurchaseItem
    {
        internal ResourcePurchaseItem()
        {}

        public int PercentageCapacity { get; internal set; }

        public int NumResources { get; internal set; }

        public int GoldCost { get; internal set; }
    }
}
