/*
 * Fills a role label and eight two-part progress bars from a TroopStats value. Each bar gets the
 * base value and the bonus, both divided by the same maximum for that stat.
 */
using UnityEngine;
using Belvevik.Kotr.View.Settlement.UI.API;

public class TroopStatsPanel : MonoBehaviour, ITroopsStatsPanel
{
    public UILabel _troopRoleLabel;

    //  Troop Stat Bars
    public DoubleProgressBar _defenseBar,
        _disciplineBar,
        _moveRateBar,
        _stealthBar,
        _lethalBar,
        _nonLethalBar,
        _panicBar,
        _disruptionBar;

    public void SetStats(TroopStats stats)
    {
        _troopRoleLabel.text = stats.Role;
        
        // Casting to float keeps the ratios fractional. For example, Defense 30, DefenseBonus 10
        // and DefenseMax 100 give 0.3 and 0.1, where integer division would give 0 for both.
        _defenseBar.ProgressUpdate((float)stats.Defense/(float)stats.DefenseMax,
                                   (float)stats.DefenseBonus/(float)stats.DefenseMax);
        
        _disciplineBar.ProgressUpdate((float)stats.Discipline/(float)stats.DisciplineMax,
                                      (float)stats.DisciplineBonus/(float)stats.DisciplineMax);
        
        // There are no casts here, so these ratios are fractional only if the move-rate members
        // are floating-point.
        _moveRateBar.ProgressUpdate(stats.MoveRatePerSecond/stats.MoveRatePerSecondMax,
                                        stats.MoveRatePerSecondBonus/stats.MoveRatePerSecondMax);
        
        _stealthBar.ProgressUpdate((float)stats.Stealth/(float)stats.StealthMax,
                                   (float)stats.StealthBonus/(float)stats.StealthMax);
        
        _lethalBar.ProgressUpdate((float)stats.LethalDamage/(float)stats.LethalDamageMax,
                                   (float)stats.LethalDamageBonus/(float)stats.LethalDamageMax);
        
        _nonLethalBar.ProgressUpdate((float)stats.NonLethalDamage/(float)stats.NonLethalDamageMax,
                                    (float)stats.NonLethalDamageBonus/(float)stats.NonLethalDamageMax);
        
        _panicBar.ProgressUpdate((float)stats.Panic/(float)stats.PanicMax,
                                 (float)stats.PanicBonus/(float)stats.PanicMax);
        
        _disruptionBar.ProgressUpdate((float)stats.Disruption/(float)stats.DisruptionMax,
                                      (float)stats.DisruptionBonus/(float)stats.DisruptionMax);
    }
}
