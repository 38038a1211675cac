/*
 * Shows how far a leaderboard entry moved: an up or down arrow with the distance, or a steady icon
 * with no number.
 */
using UnityEngine;
using System;
using Belvevik.Shared.Utility;

/// <summary>
/// Rank movement widget.
/// </summary>
public class RankMovementWidget : MonoBehaviour
{
	[SerializeField]
	protected UILabel _numberLabel;
	[SerializeField]
	protected UISprite _icon;

	private static readonly Vector3 NO_CHANGE_POSITION = new Vector3(25f, -24f, 0f);
	private static readonly Vector3 MOVE_POSITION = new Vector3(25f, -16f, 0f);
	private static readonly string UP_ICON_NAME = "leaderboard_up_green";
	private static readonly string DOWN_ICON_NAME = "leaderboard_down_red";
	private static readonly string NOCHANGE_ICON_NAME = "leaderboard_steady_grey";
	
	/// <summary>
	/// A positive movement shows a green up arrow and a negative one a red down arrow with the
	/// absolute value, so -4 shows 4. Zero shows the grey steady icon, placed lower at y -24, with
	/// an empty label.
	/// </summary>
	public void SetMovement(int movement)
	{
		if(movement > 0)
		{
			_icon.spriteName = UP_ICON_NAME;
			_icon.transform.localPosition = MOVE_POSITION;
			_numberLabel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(movement);
			_numberLabel.color = Utilities.KOTR_Green_Color;
		}
		else if (movement < 0)
		{
			_icon.spriteName = DOWN_ICON_NAME;
			_icon.transform.localPosition = MOVE_POSITION;
			_numberLabel.color = Utilities.KOTR_Red_Color;
			_numberLabel.text = Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(Math.Abs(movement));
		}
		else
		{
			_icon.spriteName = NOCHANGE_ICON_NAME;
			_icon.transform.localPosition = NO_CHANGE_POSITION;
			_numberLabel.text = string.Empty;
		}
	}
}
