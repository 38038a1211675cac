/*
 * Shows the player's level, XP progress, kingdom name and battle rating, and posts battle rating
 * and military might scores to platform leaderboards through Unity's Social API. Start picks the
 * leaderboard ids for the platform, fills in the name and hands control to a PlayerInfoMediator.
 * SetInitialValues and UpdateAllValues share one path: the XP bar is drawn first, then the rating
 * label, then any score that differs from its last successful post is reported.
 */
using System;
using Belvevik.Kotr.View.Settlement.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

public class PlayerInfoNGUI : MediatedUi, IPlayerInfoUI {
    [SerializeField] private UILabel _currentLevelDisplay;
    [SerializeField] private SimpleProgressBar _xpProgressSlider;
    [SerializeField] private UILabel _playerName;
    [SerializeField] private UILabel _leaderboardValue;
    private const string leaderboard_battle_rating_ios = "IOS_BATTLE_RATING_LEADERBOARD_ID";
    private const string leaderboard_battle_rating_droid = "ANDROID_BATTLE_RATING_LEADERBOARD_ID";
    private const string leaderboard_might_ios = "IOS_MIGHT_LEADERBOARD_ID";
    private const string leaderboard_might_droid = "ANDROID_MIGHT_LEADERBOARD_ID";
    /// <summary>
    /// Static, so every instance shares the last score each leaderboard accepted; each is written
    /// only in a successful ReportScore callback and stops an unchanged value from being posted
    /// again.
    /// </summary>
    static long? _lastBattleRatingScore = null;
    static long? _lastMilitartyMightScore = null;
    string _battleLeaderBoardId;
    string _mightLeaderBoardId;
    void Start () {
        // The iOS leaderboard ids are used on iOS, the Android ids on every other platform.
        bool isIos = Application.platform == RuntimePlatform.IPhonePlayer;
        _battleLeaderBoardId = isIos ? leaderboard_battle_rating_ios : leaderboard_battle_rating_droid;
        _mightLeaderBoardId = isIos ? leaderboard_might_ios : leaderboard_might_droid;
        _playerName.text = SettlementService.GetKingdomName();
        // The leaderboard ids above must already be set when updates start, because
        // UpdateAllValues passes them to Social.ReportScore.
        _mediator = new PlayerInfoMediator(this);
        ((PlayerInfoMediator) _mediator).InitialUpdate();
    }

    public void SetInitialValues(
        int currentLevel, 
        long currentXp, 
        long levelStartXP, 
        long levelEndXP, 
        long? battleRatingScore,
        long? militaryMightScore) 
    {
        // Delegates entirely to UpdateAllValues, so the first values follow the same drawing and
        // reporting rules as later ones.
        UpdateAllValues(currentLevel, currentXp, levelStartXP, levelEndXP, battleRatingScore, militaryMightScore);
    }
    
    public void UpdateAllValues(
        int currentLevel, 
        long currentXp, 
        long levelStartXP, 
        long levelEndXP, 
        long? battleRatingScore, 
        long? militaryMightScore) 
    {
        UpdateXP(currentLevel, currentXp, levelStartXP, levelEndXP);
        // Only the label and the score reporting sit inside the try; an exception there is logged
        // as a warning, while UpdateXP above runs outside it.
        try
        {
            if(battleRatingScore != null)
            {
                _leaderboardValue.text = L10NUtils.LocalizeNumber((long) battleRatingScore);
            }

            // Scores are posted only for an authenticated local user whose lowercased name differs
            // from the literal compared here; the label above is updated either way.
            if (Social.localUser.authenticated && !Social.localUser.userName.ToLower().Equals("lerpz"))
            {                                                                      
                if(battleRatingScore != null)
                {
                    // Example: a cached 1200 and a new 1200 skip the post, while a new 1250 is
                    // reported; the cache changes only once the platform confirms success.
                    if (_lastBattleRatingScore == null || _lastBattleRatingScore != battleRatingScore)
                    {
                        Social.ReportScore((long) battleRatingScore, _battleLeaderBoardId, (bool success) => 
                        {
                            if (success)
                            {
                                _lastBattleRatingScore = (long)battleRatingScore;
                            }
                            else
                            {
                                Logger.LogUi(LogLevel.WARN, "PlayerInfoNGUI::UpdateAllValues could not post BattleRating leaderboard score");
                            }
                        });                      
                    }
                }

                if(militaryMightScore != null)
                {
                    if (_lastMilitartyMightScore == null || _lastMilitartyMightScore != militaryMightScore)
                    {
                        Social.ReportScore((long) militaryMightScore, _mightLeaderBoardId, (bool success) => 
                        {
                            if (success)
                            {
                                _lastMilitartyMightScore = (long)militaryMightScore;
                            }
                            else
                            {
                                Logger.LogUi(LogLevel.WARN, "PlayerInfoNGUI::UpdateAllValues could not post MilitartyMightScore leaderboard score");
                            }
                        });                      
                    }                    
                }                
            }
        }
        catch(Exception e)
        {
            Logger.LogUi(LogLevel.WARN, "PlayerInfoNGUI::ReportScore error" + e.Message);
        }
    }
    
    public void UpdateXP(int currentLevel, long currentXp, long levelStartXP, long levelEndXP) {
        _currentLevelDisplay.text = L10NUtils.LocalizeNumber(currentLevel);
        // Fraction of the level already earned, computed in double: start 1000, end 2000, current
        // 1250 gives 250 / 1000 = 0.25.
        float progress = (float) ((double) (currentXp - levelStartXP) / (levelEndXP - levelStartXP));
        // A zero-width level with XP at its start gives 0/0, which is NaN, so the bar is shown
        // empty.
        if(float.IsNaN(progress))
        {
            progress = 0f;
        }
        _xpProgressSlider.Progress = progress;
    }
}
