/*
 * Shows the locked-commander label whose localization key ends in the lower-cased platform name.
 */
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;

public class LockedCrossCommanderWidget : MonoBehaviour 
{
    [SerializeField]
    private UILabel _label;

    public void SetData(CommanderSpec.Platform platform)
    {
        _label.text = L10NUtils.Localize("locked_commander_" + platform.ToString().ToLower());
    }
}
