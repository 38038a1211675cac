/*
 * Lists troop bonuses as rows of a label and a percentage, hides the unused rows, and resizes the
 * background sprite and the box collider to fit. SetAll returns true when the number of rows in
 * use matches the previous call, which is kept in prevNumActive.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Context;
using Belvevik.Shared.Utility.Locale;

public class CommanderStatsWidget : MonoBehaviour
{
    private const float BOTTOM_PAD = 15f;

    [SerializeField]
    private List<UILabel> _labels;
    [SerializeField]
    private List<UILabel> _values;

    [SerializeField]
    private GameObject _background;
    [SerializeField]
    private BoxCollider _collider;

    int prevNumActive = 0;

    public void EnableBackground(bool enabled)
    {
        _background.SetActive(enabled);
    }

    public bool SetAll(List<TroopBonus> bonuses)
    {
        int i = 0;
        bool ret = false;

        foreach (var bonus in bonuses)
        {
            _labels[i].gameObject.SetActive(true);
            _values[i].gameObject.SetActive(true);

            _labels[i].text = GetUnitName(bonus.UnitId).ToUpperDigit();

            // The multiplier becomes a whole percent, truncated: 0.25 gives 25 and shows +25% in
            // green, 0 shows 0% in green, and -0.1 shows -10% in red.
            int val = (int)(bonus.Multiplier * 100f);

            _values[i].text = (val > 0 ? "+" : string.Empty)
                + val + "%";

            _values[i].color = val >= 0 ? Utilities.KOTR_Green_Color : Utilities.KOTR_Red_Color;

            i++;
        }

        // Measures the row at index i, the first one not used by a bonus, and adds its top offset,
        // its printed height and one pad: at local y -120 with height 20 that gives 155, and the
        // second pad makes 170.
        Vector2 size = _labels[i].CalculatePrintedSize(_labels[i].text);
        float height = -_labels[i].gameObject.transform.localPosition.y + size.y + BOTTOM_PAD;
        float totalHeight = height + BOTTOM_PAD;

        _background.GetComponent<UISprite>().height = (int)Utilities.Round(totalHeight);
        _collider.size = new Vector3(210f, (float)Utilities.Round(totalHeight), 1f);
        // The collider is 210 wide and centered half its width across and half its height down, so
        // it spans right and down from the widget origin.
        _collider.center = new Vector3(105f, -(float)(Utilities.Round(totalHeight) / 2d), -3f);

        if (i == prevNumActive)
        {
            ret = true;
        }
        prevNumActive = i;
        
        for (; i < _labels.Count; i++)
        {
            _labels[i].gameObject.SetActive(false);
            _values[i].gameObject.SetActive(false);
        }

        return ret;
    }

    private string GetUnitName(int id)
    {
        return L10NUtils.Localize("unit_TRINITY_UNIT_short_" + id);
    }
}
