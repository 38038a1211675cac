/*
 * Resource amounts taken in a battle. Every resource except Workers also has a separate bonus
 * amount. The values are set inside the assembly.
 */
namespace Belvevik.Kotr.Model.Battles
{
    public class Spoils
    {
        public Spoils()
        {
        }

        public int Silver { get; internal set; }

        public int Food { get; internal set; }

        public int Stone { get; internal set; }

        public int Timber { get; internal set; }

        public int Ore { get; internal set; }

        public int Workers { get; internal set; }

        public int SilverBonus { get; internal set; }

        public int FoodBonus { get; internal set; }

        public int StoneBonus { get; internal set; }

        public int TimberBonus { get; internal set; }

        public int OreBonus { get; internal set; }

        /// <summary>
        /// Checks only the base amounts. With every base amount at 0 and SilverBonus at 50, this
        /// returns false. Negative amounts also count as none.
        /// </summary>
        public bool HasSomeSpoils()
        {
            return Silver > 0 || Food > 0 || Stone > 0 || Timber > 0 || Ore > 0 || Workers > 0;
        }
    }
}
