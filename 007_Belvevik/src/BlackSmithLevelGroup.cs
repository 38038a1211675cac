/*
 * Shows the blacksmith's level, an XP caption and a progress bar, and SetData writes all three at
 * once, passing progress to the bar unchanged.
 */
using UnityEngine;


using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Services;

using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;

public class BlackSmithLevelGroup : MonoBehaviour {

	#region PRIVATE MEMBERS

	[SerializeField]
	private UILabel _level;

	[SerializeField]
	private UILabel _xpText;

	[SerializeField]
	private SimpleProgressBar _progressBar;

	#endregion
	
	#region PUBLIC METHODS
	
	public void SetData( int level, float progress, long minXP, long maxXP ) {
		_level.text = level.ToString();
		
		// A maxXP of -1 switches the caption to the max-reached text in place of the XP range.
		if ( maxXP == -1 ) {
			_xpText.text = string.Format( "{0}: {1}", L10NUtils.Localize("crafting_inv_blacksmith"), L10NUtils.Localize( "commander_max_reached" ) );
		} else {
			// The localized next-level format gets the blacksmith-prefixed minXP as its first
			// argument and maxXP as its second.
			_xpText.text = string.Format( L10NUtils.Localize("commander_next_level"), string.Format("{0}: {1}", L10NUtils.Localize("crafting_inv_blacksmith"), L10NUtils.LocalizeNumber( minXP ) ), L10NUtils.LocalizeNumber( maxXP ) );
		}
		_progressBar.Progress = progress;
	}
	
	#endregion
}
