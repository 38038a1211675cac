/*
 * Fills one row of the battle and defense reports list from a BattleReport. SetData is the single
 * entry point. It works out the opponent, level and viewed flag and hands them to the inherited
 * Setup. It then switches between the PvE and PvP groups, sets the attacked-district flags, fills
 * in commander details only for attack reports, and writes the outcome and XP labels. IsAttacker
 * decides which side counts as the opponent and which commander set is read.
 */
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

/**
 * <para>
 * Re-use for Battle Reports and Defense Reports
 * </para>
 */
public class BattleReportListItem : ReportListItem {

	[SerializeField]
	private UILabel _outcome;
	[SerializeField]
	private AttackedDistrictsWidget _attackedDisticts;
	[SerializeField]
	private UISprite _defenceIcon;

	[SerializeField]
	private UISprite _commanderSprite;
	[SerializeField]
	private UISprite _pveSprite;
	[SerializeField]
	private UILabel _commanderLevel;
	[SerializeField]
	private GameObject _commanderLevelBG;
	[SerializeField]
	private GameObject _commanderKillStreakGained;
	[SerializeField]
	private GameObject _commanderKillStreakLost;
	[SerializeField]
	private UILabel _targetsDistrictsLabel;
	[SerializeField]
	private UILabel _xpLabel;

	[SerializeField]
	private GameObject _commanderGroup;
	[SerializeField]
	private GameObject _pveGroup;
	[SerializeField]
	private GameObject _pvpGroup;
	[SerializeField]
	private GameObject _pvpTargetLevelBG;
	[SerializeField]
	private SimpleProgressBar _commanderInjury;

	string _userID;
	/// <summary>
	/// BattleType is compared with this by exact, case-sensitive Equals, so any other value is
	/// handled as PvP.
	/// </summary>
	private readonly string PVE_BATTLE = "PVE";

	public BattleReportListItem() {
	}

	public UIAtlas CommanderAtlas {
		get { return _commanderSprite.atlas;  }
		set { _commanderSprite.atlas = value; }
	}

	private void SetKillStreakState( bool gained, bool lost ) {
		_commanderKillStreakGained.SetActive( gained );
		_commanderKillStreakLost.SetActive( lost );
	}

	public void SetData( BattleReport report ) {
		ReportId = report.Id;

		bool isPve = report.BattleType.Equals( PVE_BATTLE );

		// True when PlayerPrefs holds no non-empty string under "BR_" plus the report id; Setup
		// receives this as its viewed argument.
		bool viewed = string.IsNullOrEmpty( PlayerPrefs.GetString( "BR_" + report.Id ) );

		// For PvE, the name and the id below are both the localized PvE name; otherwise each comes
		// from the side opposite the local player, e.g. the defender when IsAttacker is true.
		string otherPlayerName = !report.BattleType.Equals( PVE_BATTLE ) ? 
							( report.IsAttacker ? report.DefenderName : report.AttackerName ) :
							L10NUtils.Localize("send_attack_pve_name");

		string otherPlayerID = !report.BattleType.Equals( PVE_BATTLE ) ?
							( report.IsAttacker ? report.DefenderId : report.AttackerId ) :
							L10NUtils.Localize("send_attack_pve_name");

		// Taken from the opposite side even for PvE battles.
		int level = ( report.IsAttacker ) ? report.DefenderLevel : report.AttackerLevel;

		Setup( ReportId, ReportType.BattleListItem, isPve, otherPlayerID, otherPlayerName, level, report.BattleTime, viewed );

		// The defense icon shows only when the local player was not the attacker.
		_defenceIcon.gameObject.SetActive( !report.IsAttacker );

		_pveGroup.SetActive( isPve );
		_pvpGroup.SetActive( !isPve );

		if ( isPve ) {
			SetKillStreakState( false, false );

			if (level < 1)
			{
				_pvpTargetLevelBG.gameObject.SetActive(false);
			}
			else
			{
                _pvpTargetLevelBG.SetActive(true);
			}
			
			
			// These flags use the PvE resource ids with silver in the first slot; the PvP branch
			// below puts KeepAttacked in that slot instead.
			bool hasSilverDB = report.TargetedDistricts.Contains( Utilities.PVE_SILVER );
			bool hasTimberDB = report.TargetedDistricts.Contains( Utilities.PVE_TIMBER );
			bool hasStoneDB  = report.TargetedDistricts.Contains( Utilities.PVE_STONE );
			bool hasOreDB    = report.TargetedDistricts.Contains( Utilities.PVE_ORE );
			bool hasFoodDB   = report.TargetedDistricts.Contains( Utilities.PVE_FOOD );
			_attackedDisticts.SetFlags( hasSilverDB, hasTimberDB, hasStoneDB, hasOreDB, hasFoodDB );


			// The first match in silver, timber, stone, ore, food order sets the icon, so a report
			// targeting ore and silver shows silver; with no match the sprite keeps its previous
			// image.
			if( hasSilverDB ) {
				Utilities.ChangeSprite(_pveSprite, "map_pve_silver");
			} else if ( hasTimberDB ) {
				Utilities.ChangeSprite(_pveSprite, "map_pve_timber");
			} else if ( hasStoneDB ) {
				Utilities.ChangeSprite(_pveSprite, "map_pve_stone");
			} else if ( hasOreDB ) {
				Utilities.ChangeSprite(_pveSprite, "map_pve_ore");
			} else if ( hasFoodDB ) {
				Utilities.ChangeSprite(_pveSprite, "map_pve_food");
			}

		} else {
			bool hasKeepAttacked = report.KeepAttacked;
			bool hasTimberDB = report.TargetedDistricts.Contains( Utilities.DISTRICT_TIMBER_PRODUCTION );
			bool hasStoneDB  = report.TargetedDistricts.Contains( Utilities.DISTRICT_STONE_PRODUCTION );
			bool hasOreDB    = report.TargetedDistricts.Contains( Utilities.DISTRICT_ORE_PRODUCTION );
			bool hasFoodDB   = report.TargetedDistricts.Contains( Utilities.DISTRICT_FOOD_PRODUCTION );

			_attackedDisticts.SetFlags( hasKeepAttacked, hasTimberDB, hasStoneDB, hasOreDB, hasFoodDB );
		}

		int xp = 0;
		if ( report.IsAttacker ) {
			_targetsDistrictsLabel.text = L10NUtils.Localize("battle_report_list_attack_targets");
			_commanderGroup.SetActive(true);
			// Every commander adds to xp, but the injury bar, portrait, streak and level are
			// overwritten on each pass, so the row shows whichever commander is enumerated last; a
			// key of 3 picks sprite commander_65_thumb_3.
			foreach ( int unitIndex in report.AttackingCommanders.Keys ) {
				BattleCommander bc = report.AttackingCommanders[unitIndex];

				xp += bc.ExpGained;
				_commanderInjury.Progress = bc.PercentageInjured;

				Utilities.ChangeSprite( _commanderSprite, string.Format( "commander_65_thumb_{0}", unitIndex ) );

				SetKillStreakState( bc.StreakGained, bc.StreakLost );

				if ( bc.Level < 1 ) {
					// Hide commander level until it is either incremented or enabled
					_commanderLevelBG.SetActive( false );
					_commanderLevel.gameObject.SetActive( false );
				} else {
					_commanderLevelBG.SetActive( true );
					_commanderLevel.gameObject.SetActive( true );

					_commanderLevel.text = L10NUtils.LocalizeNumber( bc.Level );
				}
			}

			if ( report.IsWinner ) {
				_outcome.text = L10NUtils.Localize("battle_report_list_attack_win");
			} else {
				_outcome.text = L10NUtils.Localize("battle_report_list_attack_lose");
			}
 		} else {
			// Defense reports never show kill streaks or a commander; only the defenders' XP is
			// summed.
			SetKillStreakState( false, false );
			_targetsDistrictsLabel.text = L10NUtils.Localize("battle_report_list_defense_districts");
			foreach ( BattleCommander bc in report.DefendingCommanders.Values ) {
				xp += bc.ExpGained;
			}

			_commanderGroup.SetActive(false);

			if ( report.IsWinner ) {
				_outcome.text = L10NUtils.Localize("battle_report_list_defense_win");
			} else {
				_outcome.text = L10NUtils.Localize("battle_report_list_defense_lose");
			}
		}

		// A cooldown modifier below 1.0 adds an asterisk and turns the XP red; otherwise it is
		// green above zero and grey at zero or below, e.g. 0 XP with modifier 1.0 shows grey.
		if( report.CooldownXPMod < 1.0f ) {
			_xpLabel.text = string.Format(L10NUtils.Localize("battle_report_list_xp_positive"), L10NUtils.LocalizeNumber(xp)) + "*";
			_xpLabel.color = Utilities.KOTR_Red_Color;
		} else {
			_xpLabel.text = string.Format(L10NUtils.Localize("battle_report_list_xp_positive"), L10NUtils.LocalizeNumber(xp));
			_xpLabel.color = xp > 0 ? Utilities.KOTR_Green_Color : Utilities.KOTR_Grey_Color;
		}
	}
}
