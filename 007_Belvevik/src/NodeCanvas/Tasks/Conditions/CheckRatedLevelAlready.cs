/*
 * Condition that passes when the "ratedVersion" user pref contains the game config's
 * BundleVersion. An empty or missing pref gives false. playerLevel only feeds the info text and
 * plays no part in the check.
 */
using Belvevik.Kotr.Services;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace NodeCanvas.Tasks.Conditions
{
    [Category("KOTR")]
    [Description("Check if player has rated this version of the game already?")]
    public class CheckRatedLevelAlready : ConditionTask
    {
        [BlackboardOnly]
        public BBParameter<int> playerLevel;

        protected override string info
        {
            get { return playerLevel.value.ToString(); }
        }

        protected override bool OnCheck()
        {
            bool rated = false;
            Belvevik.Kotr.Services.ClientConfig.GameConfig gameConfig = ClientSingleton.Instance.GameConfig;
            string ratedVersion = UserPrefs.GetString("ratedVersion", true);
            // This is a substring test, so a stored "1.2.3" also passes for a bundle version of
            // "1.2".
            if( !string.IsNullOrEmpty( ratedVersion ) && ratedVersion.Contains( gameConfig.BundleVersion ) ) 
            {
                rated = true;
            }
            return rated;
        }
    }
}
