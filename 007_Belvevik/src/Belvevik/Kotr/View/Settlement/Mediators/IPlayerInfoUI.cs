namespace Belvevik.Kotr.View.Settlement.Mediators
{
    /// <summary>
    /// The player info screen as PlayerInfoMediator drives it.
    /// </summary>
    public interface IPlayerInfoUI
    {
        void UpdateAllValues(int currentLevel, long currentXp, long levelStartXP, long levelEndXP, long? battleRatingScore, long? militaryMightScore);
        void UpdateXP(int currentLevel, long currentXp, long levelStartXP, long levelEndXP);
    }
}
