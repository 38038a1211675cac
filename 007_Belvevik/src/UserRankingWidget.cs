/*
 * Fills a ranking row's labels with a player's name, level and rankings, each number formatted by
 * the localizer, plus an alliance name that is set separately.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class UserRankingWidget : MonoBehaviour
{
    [SerializeField] private SigilSpriteController _sigil;
    [SerializeField] private GameObject _holder;
    [SerializeField] private UILabel _playerName;
    [SerializeField] private UILabel _playerLevel;
    [SerializeField] private UILabel _allianceName;
    [SerializeField] private UILabel _ranking;
    [SerializeField] private UILabel _battleRanking;
    [SerializeField] private UILabel _militaryRanking;
    [SerializeField] private UILabel _economyRanking;
    [SerializeField] private UILabel _killsRanking;

    /// <summary>
    /// Battle ranking arrives as a long while the other values are ints; all of them go through
    /// LocalizeNumber the same way.
    /// </summary>
    public void SetRankingData(string playerName, int playerLevel, int ranking, long battleRanking, int militaryRanking, int economyRanking, int killsRanking)
    {
        _playerLevel.text = L10NUtils.LocalizeNumber(playerLevel);
        // The player name is shown exactly as given, without localization.
        _playerName.text = playerName;
        _ranking.text = L10NUtils.LocalizeNumber(ranking);
        _battleRanking.text = L10NUtils.LocalizeNumber(battleRanking);
        _militaryRanking.text = L10NUtils.LocalizeNumber(militaryRanking);
        _economyRanking.text = L10NUtils.LocalizeNumber(economyRanking);
        _killsRanking.text = L10NUtils.LocalizeNumber(killsRanking);
    }

    /// <summary>
    /// Set apart from SetRankingData, so the alliance label can change without touching the
    /// rankings; the name is shown as given.
    /// </summary>
    public void SetAllianceName(string name)
    {
        _allianceName.text = name;
    }
}
