/*
 * Shows a rank medal for reward displays and leaderboard rows. SetMedalSprite picks the medal art
 * from the rank, and row setup adds either a position number or a check mark.
 */
using UnityEngine;
using Belvevik.Shared.Utility;

/// <summary>
/// Rank medal widget.
/// </summary>
public class RankMedalWidget : MonoBehaviour
{
	[SerializeField]
	protected UILabel _numberLabel;
	[SerializeField]
	protected UISprite _medal;
	[SerializeField]
	protected UISprite _checkMark;

	private static readonly string GOLD_ICON = "icon_position_gold";
	private static readonly string SILVER_ICON = "icon_position_silver";
	private static readonly string BRONZE_ICON = "icon_position_bronze";
	private static readonly string GREEN_ICON = "icon_position_green";
	
	public int MedalHeight
	{
		get{return _medal.height;}
	}
	
	public int MedalWidth
	{
		get{return _medal.width;}
	}

	public Color LabelColor
	{
		set{_numberLabel.color = value;}
	}
	
	/// <summary>
	/// The check mark appears only when active and the medal is fully visible, so a hidden medal
	/// (rank 0 or below) never shows one.
	/// </summary>
	public void Tick(bool active)
	{
		_checkMark.gameObject.SetActive(_medal.alpha == 1f && active);
	}

	// -----------------
	// rewards
	// -----------------
	public void SetRewardData(int rank)
	{
		_numberLabel.gameObject.SetActive(false);
		_checkMark.gameObject.SetActive(false);
		SetMedalSprite(rank);
	}
	
	// -----------------
	// leaderboard row
	// -----------------
	public void SetRowData(int rank, int position, bool isMilestone)
	{
		// A milestone row shows the check mark in place of the position number.
		_numberLabel.gameObject.SetActive(!isMilestone);
		_checkMark.gameObject.SetActive(isMilestone);

		_numberLabel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(position);
		SetMedalSprite(rank);		
		
		// always set the height of the label to match medals height, so that alignment is never broken
		_numberLabel.height = _medal.height;
	}

	// ------------
	// private
	// ------------
	void SetMedalSprite(int rank)
	{
		// Ranks 1, 2 and 3 get gold, silver and bronze, any other positive rank gets green, and a
		// rank of 0 or below hides the medal through alpha.
		if(rank == 3)
		{
			_medal.alpha = 1f;
			Utilities.ChangeSprite(_medal, BRONZE_ICON);
		}
		else if (rank == 2)
		{
			_medal.alpha = 1f;
			Utilities.ChangeSprite(_medal, SILVER_ICON);
		}
		else if (rank == 1)
		{
			_medal.alpha = 1f;
			Utilities.ChangeSprite(_medal, GOLD_ICON);
		}
		else if (rank > 0)
		{
			_medal.alpha = 1f;
			Utilities.ChangeSprite(_medal, GREEN_ICON);
		}
		else
		{
			_medal.alpha = 0f;
		}
	}
}
