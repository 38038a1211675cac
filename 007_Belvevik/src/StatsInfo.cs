using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/// <summary>
/// Panel of battle stats: attack, armour, speed, carry and, when ShowSize is set, size. Troops show
/// their stats as they are; an army shows its commander stats coloured against the stats it had
/// before the current edit (green higher, red lower).
/// </summary>
public class StatsInfo : MonoBehaviour
{
	[SerializeField]
	private UILabel _attack;
	[SerializeField]
	private UILabel _armour;
	[SerializeField]
	private UILabel _speed;
	[SerializeField]
	private UILabel _carry;
	[SerializeField]
	private UILabel _size;
	[SerializeField]
	private GameObject _sizeRow;

	public bool ShowSize { get; set; }

	public void SetAllTroops(AttackStats stats)
	{
		SetValue(_attack, stats.TotalAttack, stats.TotalAttack);
		SetValue(_armour, stats.TotalArmour, stats.TotalArmour);
		SetValue(_speed, stats.RoundedTravelSpeed, stats.RoundedTravelSpeed);
		SetValue(_carry, stats.TotalCarry, stats.TotalCarry);
		SetValue(_size, stats.Size, stats.Size);
		_sizeRow.SetActive(ShowSize);
	}

	public void SetAllArmy(CommanderStats stats, CommanderStats originalStats)
	{
		SetValue(_attack, stats.TotalAttack, originalStats.TotalAttack);
		SetValue(_armour, stats.TotalArmour, originalStats.TotalArmour);
		SetValue(_speed, stats.RoundedTravelSpeed, originalStats.RoundedTravelSpeed);
		SetValue(_carry, stats.TotalCarry, originalStats.TotalCarry);
		SetValue(_size, stats.Size, originalStats.Size);
		_sizeRow.SetActive(ShowSize);
	}

	private void SetValue(UILabel label, int value, int originalValue)
	{
		label.text = L10NUtils.LocalizeNumber(value);
		if (value > originalValue)
		{
			label.color = Utilities.KOTR_Green_Color;
		}
		else if (value < originalValue)
		{
			label.color = Utilities.KOTR_Red_Color;
		}
		else
		{
			label.color = Color.white;
		}
	}
}
