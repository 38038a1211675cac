/*
 * Shows a commander's kill streak in a simple form, an icon and a count, or in a detailed form
 * with a description, the kills left until the next bonus, and any active buff. SetAll stores the
 * streak state and writes every label. ShowDetailed then uses the stored flags to decide which
 * labels are visible, so it can toggle between the simple and detailed forms without new data.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Buffs;

public class CommanderKillStreakWidget : MonoBehaviour
{
	/*References to Simple*/
	[SerializeField]
	private GameObject _killStreakIcon;
	[SerializeField]
	private UILabel _countSimple;
	/*References to Detailed*/
	[SerializeField]
	private UILabel _countDetailed;
	[SerializeField]
	private UILabel _nextBonus;
	[SerializeField]
	private UILabel _bonusValue;
	[SerializeField]
	private UILabel _bonusLabel;
	[SerializeField]
	private UILabel _descriptionDetailed;
	/*Common reference*/
	[SerializeField]
	private BoxCollider _collider;

	private bool _onStreak = false;
	private bool _haveBuff = false;
	private int _killsTilNextBonus = 0;

	/// <summary>
	/// Everything is hidden when there is no streak. The next-bonus line shows only while no buff
	/// is active and at least one kill remains before the bonus.
	/// </summary>
	public void ShowDetailed(bool showDetailed)
	{
		_countSimple.gameObject.SetActive(_onStreak && !showDetailed);
		_countDetailed.gameObject.SetActive(_onStreak && showDetailed);

		_nextBonus.gameObject.SetActive(_killsTilNextBonus > 0 && _onStreak && showDetailed && !_haveBuff);
		_bonusValue.gameObject.SetActive(_onStreak && showDetailed && _haveBuff);
		_bonusLabel.gameObject.SetActive(_onStreak && showDetailed && _haveBuff);
		_descriptionDetailed.gameObject.SetActive(_onStreak && showDetailed);
	}

	private string GetBuffString(BuffInfo buffInfo)
	{
		return L10NUtils.Localize(buffInfo.GetBuffLocalizationId());
	}

	public bool SetAll(int killStreak, int killsTilNextBonus, int killStreakBandIndex, BuffInfo buff, bool showDetailed = false)
	{
		// Labels are written only while on a streak. With no streak they keep their old text, but
		// ShowDetailed hides them.
		_onStreak = killStreak > 0;
		_killsTilNextBonus = killsTilNextBonus;

		if(_onStreak)
		{
			/*Simple*/
			_countSimple.text = L10NUtils.LocalizeNumber(killStreak);
			/*Detailed*/
			_countDetailed.text = string.Format(L10NUtils.Localize("kill_streak_num"), killStreak);
			// Band indices are zero-based, while the keys start at 1, so band 0 reads
			// "streak_name_b1".
			_descriptionDetailed.text = L10NUtils.Localize("streak_name_b" + (killStreakBandIndex+1));
			_nextBonus.text = string.Format(L10NUtils.Localize("kill_streak_next_bonus"), killsTilNextBonus);
		}

		if(buff != null)
		{
			_haveBuff = true;
			// A buff value of 0.15 is multiplied to 15 and displayed as "+15%".
			_bonusValue.text = "+" + L10NUtils.LocalizeNumber((buff.Value * 100f), 0) + "%";
			_bonusLabel.text = GetBuffString(buff);
		}
		else
		{
			_haveBuff = false;
		}

		_killStreakIcon.SetActive(_onStreak);
		ShowDetailed(showDetailed);

		// Every call returns false.
		return false;
	}
}
