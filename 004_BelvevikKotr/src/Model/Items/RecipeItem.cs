/*
 * Pairs an item descriptor with how many of it the inventory held when counted.
 */
namespace Belvevik.Kotr.Model.Items
{
    public class RecipeItem
    {
        public RecipeItem(ItemInfo item, int count)
        {
            Item = item;
            NumAvailable = count;
        }

        public ItemInfo Item { get; private set; }
        public int NumAvailable { get; private set; }
    }
}
