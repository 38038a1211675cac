/*
 * A set of six resource amounts, including workers, with silver first. Values are fixed in the
 * constructor, and only subclasses can change them.
 */
namespace Belvevik.Kotr.Model
{
    public class ResourceBundle
    {
        public ResourceBundle(int silver, int food, int stone, int timber, int ore, int workers)
        {
            Silver = silver;
            Food = food;
            Stone = stone;
            Timber = timber;
            Ore = ore;
            Workers = workers;
        }

        public int Silver { get; protected set; }

        public int Food { get; protected set; }

        public int Stone { get; protected set; }

        public int Timber { get; protected set; }

        public int Ore { get; protected set; }

        public int Workers { get; protected set; }
    }
}
