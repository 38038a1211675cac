/*
 * Writes a commander's level number and a rank title whose key is built from the level id, so id 3
 * reads "commander_rank_3".
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

public class CommanderLevelInfo : MonoBehaviour 
{
	[SerializeField]
	private UILabel _commanderRank;
	[SerializeField]
	private UILabel _commanderLevel;

	public void SetCommanderData(Belvevik.Kotr.Model.CommanderData commander)
	{
		//lowest common denominitor will work, since these dont change
		_commanderLevel.text = L10NUtils.LocalizeNumber(commander.Level.Id);
		_commanderRank.text = L10NUtils.Localize("commander_rank_" + commander.Level.Id);
	}
}
