/*
 * One reward option of premium currency, resources and XP, all set in the constructor. The
 * argument order runs premium, silver, food, timber, stone, ore, xp, which differs from
 * ResourceBundle.
 */
namespace Belvevik.Kotr.Model
{
    public class RewardChoice
    {
        public RewardChoice(int premiumAmount, int silverAmount, int foodAmount, int timberAmount, int stoneAmount, int oreAmount, int xpAmount)
        {
            PremiumAmount = premiumAmount;
            SilverAmount = silverAmount;
            FoodAmount = foodAmount;
            TimberAmount = timberAmount;
            StoneAmount = stoneAmount;
            OreAmount = oreAmount;
            XpAmount = xpAmount;
        }

        /// <summary>
        /// Only this class can read it; subclasses may set it but not read it.
        /// </summary>
        protected int PremiumAmount { private get; set; }

        public int SilverAmount { get; protected set; }

        public int FoodAmount { get; protected set; }

        public int TimberAmount { get; protected set; }

        public int StoneAmount { get; protected set; }

        public int OreAmount { get; protected set; }

        public int XpAmount { get; protected set; }
    }
}
