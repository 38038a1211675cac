/*
 * Animates four horizontal stat bars, each with a delta segment, from a StrongVsStats value.
 * SetStats keeps the latest stats and starts the animation coroutine only when the object is
 * active and the data is new or not Equal to the stored data. While the object is inactive it only
 * stores the stats, and OnEnable replays the stored data. The coroutine grows the bars by one step
 * per frame until the longest possible bar length is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Belvevik.Shared.UI.API;

public class StrongVsWidget : MediatedUi
{
    private const int STAT_COUNT = 4;
    private const int MAX_STAT = 1000;

    [SerializeField]
    private List<UISprite> _bars;
    [SerializeField]
    private List<UISprite> _deltas;
    [SerializeField]
    private bool _isSmall;

    private StrongVsStats _currentData;

    /// <summary>
    /// Pixel width of one animation step. A full bar is BAR_MAX_SIZE() / STEP_PIXELS() steps long:
    /// 87 / 3 = 29 in the small layout and 160 / 5 = 32 in the large one.
    /// </summary>
    private int STEP_PIXELS() {
        return _isSmall ? 3 : 5;
    }

    private int BAR_MAX_SIZE() {
        return _isSmall ? 87 : 160;
    }

    private IEnumerator SetAllImpl(StrongVsStats stats)
    {
        // Before the first yield, every bar collapses to one step and each delta is hidden, so the
        // animation starts from empty.
        for (int i = 0; i < STAT_COUNT; i++)
        {
            _bars[i].width = STEP_PIXELS();
            _deltas[i].enabled = false;
        }

        yield return null;

        for (int pixels = 0; pixels < BAR_MAX_SIZE() / STEP_PIXELS(); pixels++)
        {
            for (int i = 0; i < STAT_COUNT; i++)
            {
                int totalBars = Utilities.LinearMap(stats.stats[i] + stats.deltas[i], 0, MAX_STAT, 0, BAR_MAX_SIZE() / STEP_PIXELS());
                int statBars = Utilities.LinearMap(stats.stats[i], 0, MAX_STAT, 0, BAR_MAX_SIZE() / STEP_PIXELS());
                int deltaBars = Utilities.LinearMap(Mathf.Abs(stats.deltas[i]), 0, MAX_STAT, 0, BAR_MAX_SIZE() / STEP_PIXELS());

                // Trims deltaBars so that stat plus or minus delta never runs past the separately
                // mapped total, keeping the two mappings consistent after rounding.
                if (stats.deltas[i] < 0)
                {
                    if (totalBars > statBars - deltaBars)
                    {
                        deltaBars = statBars - totalBars;
                    }
                }
                else
                {
                    if (totalBars < statBars + deltaBars)
                    {
                        deltaBars = totalBars - statBars;
                    }
                }
                // make sure there is at least 1 bar
                _bars[i].width = Mathf.Max(1, Mathf.Min(pixels, statBars)) * STEP_PIXELS();

                _deltas[i].enabled = deltaBars != 0;
                // The delta grows by the same per-frame step count as the bar. A positive delta is
                // capped so bar plus delta stays within BAR_MAX_SIZE(), and a negative one so it
                // fits inside the bar.
                int deltaWidth = Mathf.Min(pixels, deltaBars) * STEP_PIXELS();
                if (stats.deltas[i] > 0)
                {
                    _deltas[i].color = Color.green;
                    deltaWidth = Mathf.Clamp(deltaWidth, deltaWidth, BAR_MAX_SIZE() - _bars[i].width);
                }
                else
                {
                    _deltas[i].color = Utilities.KOTR_Grey_Color;
                    deltaWidth = Mathf.Clamp(deltaWidth, 0, _bars[i].width);
                }
                // A positive delta starts right after the bar's end. A negative delta ends at the
                // bar's end, overlaying the bar's last deltaWidth pixels in grey.
                int deltaPos = stats.deltas[i] > 0 ? _bars[i].width : _bars[i].width - deltaWidth;
                _deltas[i].transform.localPosition = new Vector3(deltaPos, 0, _deltas[i].transform.localPosition.z);
                _deltas[i].width = deltaWidth;
            }

            yield return null;
        }
    }

    public void SetStats(StrongVsStats stats)
    {
        if (stats == null)
        {
            return;
        }

        if (gameObject.activeInHierarchy)
        {
            if (_currentData == null)
            {
                _currentData = stats;
                StartCoroutine(SetAllImpl(stats));
            }
            else if (!stats.Equals(_currentData))
            {
                _currentData = stats;
                StartCoroutine(SetAllImpl(stats));
            }
        }
        else
        {
            _currentData = stats;
        }
    }

    public void SetCommanderData(CommanderData data)
    {
        SetStats( MilitaryService.GetStrongVsStats(data.Commander.Army.TroopSlots));
    }

    public void SetTroopData(int troopId)
    {
        SetStats(StrongVsStats.FromUnitSpec(MilitaryService.GetUnitSpec(troopId)));
    }

    void OnEnable()
    {
        if (_currentData != null)
        {
            StartCoroutine(SetAllImpl(_currentData));
        }
    }
}
