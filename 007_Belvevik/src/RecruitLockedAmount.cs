/*
 * Fills its label with the localized recruit-amount text, with the amount fixed at 1, when the
 * object starts.
 */
using UnityEngine;

using Belvevik.Shared.Utility.Locale;

public class RecruitLockedAmount : MonoBehaviour
{
	[SerializeField] private UILabel _label;
	
	// Use this for initialization
	void Start()
	{
		_label.text = string.Format(L10NUtils.Localize("recruit_amount_label"), 1);
	}
}
