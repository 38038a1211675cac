/*
 * Condition that passes when the player level read from the blackboard appears in the game
 * settings' RateMePopupLevels. Level 10 passes only if 10 is listed.
 */
using Belvevik.Kotr.Context;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Conditions
{
    [Category("KOTR")]
    public class CheckRateTheGameLevels : ConditionTask
    {
        [BlackboardOnly]
        public BBParameter<int> playerLevel;

        protected override string info
        {
            get { return playerLevel.value.ToString(); }
        }

        protected override bool OnCheck()
        {
            return KotrContext.Instance.GameSettings.RateMePopupLevels.Contains(playerLevel.value);
        }
    }
}
