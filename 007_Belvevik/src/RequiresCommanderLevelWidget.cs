/*
 * Writes the localized commander-level requirement into its label, with the level number also
 * localized, for example "requires level 5".
 */
using UnityEngine;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class RequiresCommanderLevelWidget : MonoBehaviour 
{
	[SerializeField] UILabel _requiresLevelLabel;
	
	public void SetRequiredCommanderLevel(int level)
	{
		_requiresLevelLabel.text = string.Format(L10NUtils.Localize("troops_recruit_requires_commander_level"), L10NUtils.LocalizeNumber(level));
	}
}
