/*
 * Per-resource storage caps set in the constructor. The argument order puts silver last, unlike
 * ResourceBundle, and there is no worker cap.
 */
namespace Belvevik.Kotr.Model
{
    public class ResourceCaps
    {
        public ResourceCaps(int food, int stone, int timber, int ore, int silver)
        {
            Food = food;
            Stone = stone;
            Timber = timber;
            Ore = ore;
            Silver = silver;
        }

        public int Food { get; protected set; }

        public int Stone { get; protected set; }

        public int Timber { get; protected set; }

        public int Ore { get; protected set; }

        public int Silver { get; protected set; }
    }
}
