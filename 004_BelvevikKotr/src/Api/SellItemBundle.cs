/*
 * Pairs an item with an amount, both set once in the constructor; private setters stop other
 * classes from changing either.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
namespace Belvevik.Kotr.Api
{
    using Model.Items;
    public class SellItemBundle
    {
        public SellItemBundle(ItemInfo item, int amount)
        {
            Item = item;
            Amount = amount;
        }
    
        public ItemInfo Item { get; private set; }

        public int Amount { get; private set; }

    }
}
