/*
 * Shows two counts, assigned and reserve troops, as localized numbers on two labels. Each call to
 * Init overwrites both labels.
 */
using Belvevik.Kotr.Services;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

public class TroopAssignReserveWidget : MonoBehaviour
{
    [SerializeField]
    private UILabel _assignLabel;

    [SerializeField]
    private UILabel _reserveLabel;

    public void Init(int assignCount, int reserveCount)
    {
        _assignLabel.text = L10NUtils.LocalizeNumber(assignCount);
        _reserveLabel.text = L10NUtils.LocalizeNumber(reserveCount);
    }
}
