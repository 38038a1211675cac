/*
 * Shows up to two equipment stat lines, each a name label and a signed value label.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class EquipmentStats : MonoBehaviour
{
    [SerializeField] UILabel _stat1name;
    [SerializeField] UILabel _stat1value;
    [SerializeField] UILabel _stat2name;
    [SerializeField] UILabel _stat2value;

    public void SetData(string stat1name, int stat1value, string stat2name, int stat2value)
    {
        // A zero value blanks both labels of its line; a positive value uses the localized add
        // format and a negative one the minus format, which receives the number as it is, so -3
        // arrives as -3.
        if (stat1value != 0)
        {
            _stat1name.text = stat1name;
            if (stat1value > 0)
            {
                _stat1value.text = string.Format(L10NUtils.Localize("equipment_stat_add"), stat1value);
            }
            else
            {
                _stat1value.text = string.Format(L10NUtils.Localize("equipment_stat_minus"), stat1value);
            }
        }
        else
        {
            _stat1name.text = string.Empty;
            _stat1value.text = string.Empty;
        }

        if (stat2value != 0)
        {
            _stat2name.text = stat2name;
            if (stat2value > 0)
            {
                _stat2value.text = string.Format(L10NUtils.Localize("equipment_stat_add"), stat2value);
            }
            else
            {
                _stat2value.text = string.Format(L10NUtils.Localize("equipment_stat_minus"), stat2value);
            }
        }
        else
        {
            _stat2name.text = string.Empty;
            _stat2value.text = string.Empty;
        }
    }
}
